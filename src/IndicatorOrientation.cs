/*
 * Horizontal or vertical layout for an indicator.
 */
namespace Planetbase
{
	public enum IndicatorOrientation
	{
		Horizontal = 0,
		Vertical = 1
	}
}
