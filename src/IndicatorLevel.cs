/*
 * Indicator levels ordered from extremely low up to optimal, then Invalid.
 */
namespace Planetbase
{
	public enum IndicatorLevel
	{
		ExtremelyLow = 0,
		VeryLow = 1,
		Low = 2,
		Suboptimal = 3,
		Optimal = 4,
		Invalid = 5
	}
}
