/*
 * Chooses between using the script's values and limiting bolts to the quality setting.
 */
namespace DigitalRuby.ThunderAndLightning
{
	public enum LightningBoltQualitySetting
	{
		UseScript = 0,
		LimitToQualitySetting = 1
	}
}
