/*
 * Civilian or military visitor ships; Count is 2.
 */
namespace Planetbase
{
	public enum VisitorShipType
	{
		Civillian = 0,
		Military = 1,
		Count = 2
	}
}
