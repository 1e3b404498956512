/*
 * Kinds of indicators, from normal and cargo to grid, weather, storage and time readings.
 */
namespace Planetbase
{
	public enum IndicatorType
	{
		Normal = 0,
		Cargo = 1,
		Oxygen = 2,
		Progress = 3,
		PowerGrid = 4,
		OxygenBalance = 5,
		WaterGrid = 6,
		Wind = 7,
		CloudCover = 8,
		Condition = 9,
		Storage = 10,
		InterceptionChance = 11,
		Time = 12
	}
}
