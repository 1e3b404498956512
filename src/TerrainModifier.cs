/*
 * Holds one terrain tweak: a type, a Vector4 value and an optional texture name. apply writes a
 * scalar, colour or vector into the PlanetDefinition. apply has no case for TintTexture or
 * HslTransformTexture. Instead, callers ask isTintTexture and isHslTransformTexture for each
 * terrain texture index, and get the tint or transform back through a ref argument.
 */
using UnityEngine;

namespace Planetbase
{
	public class TerrainModifier
	{
		private Planet.TerrainTexture mTextureIndex;
		
		private TerrainModifierType mType;
		
		private Vector4 mValue;
		
		public TerrainModifier(TerrainModifierType type, string param, Vector4 value)
		{
			mType = type;
			mValue = value;
			
			// An empty parameter leaves mTextureIndex at its default value.
			if(param.Length > 0)
			{
				mTextureIndex = Challenge.stringToEnum<Planet.TerrainTexture>(param);
			}
		}
		
		public void apply(PlanetDefinition planetDefinition)
		{
			switch(mType)
			{
			case TerrainModifierType.HeightMultiplier:
				planetDefinition.TerrainHeightMultiplier = mValue.x;
				break;
			case TerrainModifierType.HeightOffset:
				planetDefinition.TerrainHeightOffset = mValue.x;
				break;
			case TerrainModifierType.DistantHeightOffset:
				planetDefinition.DistantHeightOffset = mValue.x;
				break;
			case TerrainModifierType.CraterDensity:
				planetDefinition.CraterDensity = mValue.x;
				break;
			case TerrainModifierType.LiquidAmount:
				planetDefinition.LiquidAmount = mValue.x;
				break;
			case TerrainModifierType.LiquidColor:
				planetDefinition.LiquidColor = getColor();
				break;
			case TerrainModifierType.BackdropScale:
				planetDefinition.BackdropScale = mValue;
				break;
			}
		}
		
		private Color getColor()
		{
			// Unlike environment colours, alpha here comes from w.
			return new Color32((byte)mValue.x, (byte)mValue.y, (byte)mValue.z, (byte)mValue.w);
		}
		
		private Vector3 getHslTransform()
		{
			// Hue is divided by 180, and saturation and lightness by 100. Example: (90, 50, 25)
			// gives (0.5, 0.5, 0.25).
			return new Vector3(mValue.x/180, mValue.y/100, mValue.z/100);
		}
		
		public bool isTintTexture(int terrainTexture, ref Color tint)
		{
			// The ref argument is written only when this returns true; otherwise the caller's
			// value is left unchanged.
			if(mType == TerrainModifierType.TintTexture && terrainTexture == (int)mTextureIndex)
			{
				tint = getColor();
				return true;
			}
			
			return false;
		}
		
		public bool isHslTransformTexture(int terrainTexture, ref Vector3 transform)
		{
			if(mType == TerrainModifierType.HslTransformTexture && terrainTexture == (int)mTextureIndex)
			{
				transform = getHslTransform();
				return true;
			}
			
			return false;
		}
	}
}
