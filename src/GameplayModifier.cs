/*
 * Parses a gameplay modifier's string parameter once, at construction, into the form its type
 * needs. That form is a merchant category array, a float, a resolved module, component or tech, or
 * a Planet.Quantity value. Invalid input throws ChallengeException. Types not listed keep only
 * mParam. The getters cast the stored value without checking the type, so a caller must use the
 * getter that matches the modifier type.
 */
using System;
using System.Globalization;

namespace Planetbase
{
	public class GameplayModifier
	{
		private const string kModuleTypePrefix = "ModuleType";
		
		private const string kPrefixTech = "Tech";
		
		private GameplayModifierType mType;
		
		private object mObject;
		
		private string mParam;
		
		/// <summary>
		/// Holds the parsed Planet.Quantity as its integer value.
		/// </summary>
		private int mEnum;
		
		private float mFloat;
		
		private MerchantCategory[] mMerchantCategories;
		
		public GameplayModifier(GameplayModifierType type, string param)
		{
			mType = type;
			mParam = param;
			
			switch(mType)
			{
			case GameplayModifierType.RestrictedTradingShips:
				loadMerchantCategories();
				break;
			case GameplayModifierType.IntruderMinPrestige:
			case GameplayModifierType.ExtraIntruders:
			case GameplayModifierType.ShipFrequency:
			case GameplayModifierType.DisasterFrequency:
				loadParamFloat();
				break;
			case GameplayModifierType.DisableStructure:
			case GameplayModifierType.DisableStructureRequirements:
				loadModuleType();
				break;
			case GameplayModifierType.DisableComponent:
				loadComponentType();
				break;
			case GameplayModifierType.UnlockTech:
				loadTech();
				break;
			case GameplayModifierType.SandstormRisk:
			case GameplayModifierType.MeteorRisk:
			case GameplayModifierType.SolarFlareRisk:
			case GameplayModifierType.BlizzardRisk:
			case GameplayModifierType.ThunderstormRisk:
			case GameplayModifierType.AtmosphereDensity:
			case GameplayModifierType.LightAmount:
				loadParamEnum<Planet.Quantity>();
				break;
			default:
				break;
			}
		}
		
		private void loadMerchantCategories()
		{
			// The list is comma-separated and each entry is trimmed. Example: "A, B" gives two
			// entries. The first unknown name throws, and later entries are not parsed.
			string[] values = mParam.Split(',');
			
			mMerchantCategories = new MerchantCategory[values.Length];
			
			Type type = typeof(MerchantCategory);	// Cache type for performance.
			for(int i = 0; i < mMerchantCategories.Length; i++)
			{
				string value = values[i].Trim();
				
				if(Enum.IsDefined(type, value))
				{
					mMerchantCategories[i] = Challenge.stringToEnum<MerchantCategory>(value);
				}
				else
				{
					throw new ChallengeException(mType.ToString(), value, type);
				}
			}
		}
		
		private void loadParamFloat()
		{
			// float.TryParse uses the invariant culture's number format.
			if(!float.TryParse(mParam, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out mFloat))
			{
				throw new ChallengeException("Parameter for modifier " + mType + " should be a number");
			}
		}
		
		private void loadParamEnum<T>()
		{
			Type type = typeof(T);	// Cache type for performance.
			
			// IsDefined with a string matches only exact names, so a number given as text is
			// rejected.
			if(Enum.IsDefined(type, mParam))
			{
				mEnum = (int)Enum.Parse(type, mParam);
			}
			else
			{
				throw new ChallengeException(mType.ToString(), mParam, type);
			}
		}
		
		private void loadModuleType()
		{
			// A null or empty parameter leaves mObject null without raising an error. The same
			// applies to components and techs below.
			if(mParam != null && mParam.Length > 0)
			{
				mObject = TypeList<ModuleType, ModuleTypeList>.find(kModuleTypePrefix + mParam);
				
				if(mObject == null)
				{
					throw new ChallengeException(mType.ToString(), mParam, TypeList<ModuleType, ModuleTypeList>.getAllowedValuesString().Replace(kModuleTypePrefix, string.Empty));
				}
			}
		}
		
		private void loadComponentType()
		{
			if(mParam != null && mParam.Length > 0)
			{
				mObject = TypeList<ComponentType, ComponentTypeList>.find(mParam);
				
				if(mObject == null)
				{
					throw new ChallengeException(mType.ToString(), mParam, TypeList<ComponentType, ComponentTypeList>.getAllowedValuesString());
				}
			}
		}
		
		private void loadTech()
		{
			if(mParam != null && mParam.Length > 0)
			{
				// Tech names carry a prefix just as module names do: "X" is searched as "TechX",
				// and the prefix is stripped from the allowed list.
				mObject = TypeList<Tech, TechList>.find(kPrefixTech + mParam);
				
				if(mObject == null)
				{
					throw new ChallengeException(mType.ToString(), mParam, TypeList<Tech, TechList>.getAllowedValuesString().Replace(kPrefixTech, string.Empty));
				}
			}
		}
		
		public GameplayModifierType getType()
		{
			return mType;
		}
		
		public MerchantCategory[] getMerchantCategories()
		{
			return mMerchantCategories;
		}
		
		public ModuleType getModuleType()
		{
			return (ModuleType)mObject;
		}
		
		public ComponentType getComponentType()
		{
			return (ComponentType)mObject;
		}
		
		public Tech getTech()
		{
			return (Tech)mObject;
		}
		
		public Planet.Quantity getQuantity()
		{
			return (Planet.Quantity)mEnum;
		}
		
		public float getFloat()
		{
			return mFloat;
		}
		
		public int getInt()
		{
			// Rounds the parsed float. Example: 2.6 returns 3.
			return UnityEngine.Mathf.RoundToInt(mFloat);
		}
	}
}
