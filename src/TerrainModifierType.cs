/*
 * Kinds of terrain modifiers: height, craters, liquid, backdrop scale, and tint or HSL texture
 * transforms.
 */
namespace Planetbase
{
	public enum TerrainModifierType
	{
		HeightMultiplier = 0,
		HeightOffset = 1,
		DistantHeightOffset = 2,
		CraterDensity = 3,
		LiquidAmount = 4,
		LiquidColor = 5,
		BackdropScale = 6,
		TintTexture = 7,
		HslTransformTexture = 8
	}
}
