/*
 * Kinds of environment modifiers: satellite removal, day and night hours, and fog, light, ambient,
 * horizon and sky settings.
 */
namespace Planetbase
{
	public enum EnvironmentModifierType
	{
		RemoveSatellites = 0,
		DayHours = 1,
		NightHours = 2,
		FogIntensityDay = 3,
		FogIntensityNight = 4,
		FogIntensityTwilight = 5,
		/// <summary>
		/// Colour settings come in day, night and twilight triples.
		/// </summary>
		LightColorDay = 6,
		LightColorNight = 7,
		LightColorTwilight = 8,
		AmbientColorDay = 9,
		AmbientColorNight = 10,
		AmbientColorTwilight = 11,
		HorizonColorDay = 12,
		HorizonColorNight = 13,
		HorizonColorTwilight = 14,
		SkyColorDay = 15,
		SkyColorNight = 16,
		SkyColorTwilight = 17
	}
}
