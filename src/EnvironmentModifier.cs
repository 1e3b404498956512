/*
 * Applies one environment tweak, made of a type and a Vector4 whose components are read
 * differently for each type. apply writes into either the planet definition or the day, night or
 * twilight parameter sets. Fog intensity uses x, and hour counts round x. Colours take x, y and z
 * as 0–255 channel bytes with full alpha. Types with no case here leave both targets unchanged.
 */
using UnityEngine;

namespace Planetbase
{
	public class EnvironmentModifier
	{
		private EnvironmentModifierType mType;
		
		private Vector4 mValue;
		
		public EnvironmentModifier(EnvironmentModifierType type, Vector4 value)
		{
			mType = type;
			mValue = value;
		}
		
		public void apply(PlanetDefinition planetDefinition, EnvironmentParameters parameters)
		{
			switch(mType)
			{
			case EnvironmentModifierType.RemoveSatellites:
				// Satellites are removed by clearing the reference.
				planetDefinition.Satellites = null;
				break;
			case EnvironmentModifierType.DayHours:
				planetDefinition.DayHours = getHours();
				break;
			case EnvironmentModifierType.NightHours:
				planetDefinition.NightHours = getHours();
				break;
			case EnvironmentModifierType.FogIntensityDay:
				parameters.DayParameters.ScatteringIntensity = mValue.x;
				break;
			case EnvironmentModifierType.FogIntensityNight:
				parameters.NightParameters.ScatteringIntensity = mValue.x;
				break;
			case EnvironmentModifierType.FogIntensityTwilight:
				parameters.TwilightParameters.ScatteringIntensity = mValue.x;
				break;
			case EnvironmentModifierType.LightColorDay:
				parameters.DayParameters.LightColor = getColor();
				break;
			case EnvironmentModifierType.LightColorNight:
				parameters.NightParameters.LightColor = getColor();
				break;
			case EnvironmentModifierType.LightColorTwilight:
				parameters.TwilightParameters.LightColor = getColor();
				break;
			case EnvironmentModifierType.AmbientColorDay:
				parameters.DayParameters.AmbientLight = getColor();
				break;
			case EnvironmentModifierType.AmbientColorNight:
				parameters.NightParameters.AmbientLight = getColor();
				break;
			case EnvironmentModifierType.AmbientColorTwilight:
				parameters.TwilightParameters.AmbientLight = getColor();
				break;
			case EnvironmentModifierType.HorizonColorDay:
				parameters.DayParameters.HorizonColor = getColor();
				break;
			case EnvironmentModifierType.HorizonColorNight:
				parameters.NightParameters.HorizonColor = getColor();
				break;
			case EnvironmentModifierType.HorizonColorTwilight:
				parameters.TwilightParameters.HorizonColor = getColor();
				break;
			case EnvironmentModifierType.SkyColorDay:
				parameters.DayParameters.SkyColor = getColor();
				break;
			case EnvironmentModifierType.SkyColorNight:
				parameters.NightParameters.SkyColor = getColor();
				break;
			case EnvironmentModifierType.SkyColorTwilight:
				parameters.TwilightParameters.SkyColor = getColor();
				break;
			}
		}
		
		private Color getColor()
		{
			// Channels are truncated, not rounded, and alpha is always opaque. Example: (200.7,
			// 30, 0) gives the colour 200, 30, 0 at alpha 255.
			return new Color32((byte)mValue.x, (byte)mValue.y, (byte)mValue.z, byte.MaxValue);
		}
		
		private int getHours()
		{
			// Example: 12.6 in x gives 13 hours.
			return Mathf.RoundToInt(mValue.x);
		}
	}
}
