/*
 * Kinds of gameplay modifiers: disabling ships, techs, structures, components and checks, plus
 * tuning intruders, trading, ship and disaster frequency, weather risks, atmosphere and light.
 */
namespace Planetbase
{
	public enum GameplayModifierType
	{
		/// <summary>
		/// Entries 0 to 10 all switch something off.
		/// </summary>
		DisableColonistShips = 0,
		DisableVisitorShips = 1,
		DisableTradingShips = 2,
		DisableTraderTechs = 3,
		DisableStructure = 4,
		DisableComponent = 5,
		DisableNoMedicalSuppliesWarning = 6,
		DisableStructureRequirements = 7,
		DisableVisitorRequirements = 8,
		DisableColonyShipRecycling = 9,
		DisableIntruders = 10,
		IntruderMinPrestige = 11,
		ExtraIntruders = 12,
		RestrictedTradingShips = 13,
		InfiniteTraderBots = 14,
		ShipFrequency = 15,
		DisasterFrequency = 16,
		UnlockTech = 17,
		SandstormRisk = 18,
		MeteorRisk = 19,
		SolarFlareRisk = 20,
		BlizzardRisk = 21,
		ThunderstormRisk = 22,
		AtmosphereDensity = 23,
		LightAmount = 24
	}
}
