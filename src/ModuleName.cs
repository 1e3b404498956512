/*
 * Names the module types, numbered 0 to 27, from Airlock to Monolith.
 */
namespace Planetbase
{
	public enum ModuleName
	{
		/// <summary>
		/// Values are contiguous and there is no Count member, so the highest value is 27.
		/// </summary>
		Airlock = 0,
		OxygenGenerator = 1,
		Canteen = 2,
		Dorm = 3,
		Cabin = 4,
		BioDome = 5,
		ProcessingPlant = 6,
		Factory = 7,
		MultiDome = 8,
		Bar = 9,
		Storage = 10,
		SickBay = 11,
		Lab = 12,
		RoboticsFacility = 13,
		ControlCenter = 14,
		BasicPad = 15,
		SolarPanel = 16,
		WindTurbine = 17,
		PowerCollector = 18,
		WaterExtractor = 19,
		WaterTank = 20,
		Mine = 21,
		RadioAntenna = 22,
		Telescope = 23,
		LandingPad = 24,
		Starport = 25,
		Signpost = 26,
		Monolith = 27
	}
}
