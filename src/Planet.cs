using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Base of the planet classes. Each subclass constructor fills the protected fields and calls
	/// initStrings last. The instances in PlanetList are templates; a challenge plays on a clone.
	/// </summary>
	public abstract class Planet : Localizable
	{
		/// <summary>
		/// Amount of a planet property or risk. None is the default, so a risk a planet does not set
		/// never happens. The names are the values challenges use.
		/// </summary>
		public enum Quantity
		{
			None,
			Low,
			High,
			Variable
		}

		/// <summary>
		/// Terrain layers, in the order of mTexures and of the terrain alphamaps.
		/// </summary>
		public enum TerrainTexture
		{
			Flat1,
			Flat2,
			Slope,
			Foundations
		}

		protected string mName;
		protected string mDescription;
		protected string mDifficultyString;
		protected string mCharacteristicsString;
		protected PlanetDefinition mDefinition;
		protected Quantity mAtmosphereDensity;
		protected Quantity mLightAmount;
		protected Quantity mSandstormRisk;
		protected Quantity mSolarFlareRisk;
		protected Quantity mMeteorRisk;
		protected Quantity mBlizzardRisk;
		protected Quantity mThunderstormRisk;
		protected int mMilestonesToUnlock;
		protected int mInitialMusicTrack;
		protected int mExtraIntruders;
		protected int mFlareScale = 1;
		protected float mIntruderMinPrestige;
		protected char mLetter;
		protected string[] mTexures;
		protected List<SpecializationCount> mStartingSpecializations = new List<SpecializationCount>();
		protected ResourceAmounts mStartingResources = new ResourceAmounts();

		protected Planet()
		{
		}

		/// <summary>
		/// Builds the characteristics text from the atmosphere, the light and the risks the planet
		/// has, one "name: amount" line each.
		/// </summary>
		public virtual void initStrings()
		{
			mCharacteristicsString = getCharacteristic("atmosphere", mAtmosphereDensity) + "\n" + getCharacteristic("light", mLightAmount);
			addRisk("sandstorm_risk", mSandstormRisk);
			addRisk("blizzard_risk", mBlizzardRisk);
			addRisk("solar_flare_risk", mSolarFlareRisk);
			addRisk("meteor_risk", mMeteorRisk);
			addRisk("thunderstorm_risk", mThunderstormRisk);
		}

		private void addRisk(string key, Quantity risk)
		{
			if (risk != Quantity.None)
			{
				mCharacteristicsString += "\n" + getCharacteristic(key, risk);
			}
		}

		private static string getCharacteristic(string key, Quantity quantity)
		{
			return StringList.get(key) + ": " + StringList.get(quantity.ToString().ToLower());
		}

		protected void addStartingResource<T>(int amount) where T : ResourceType
		{
			mStartingResources.add(TypeList<ResourceType, ResourceTypeList>.find<T>(), amount);
		}

		protected void addStartingSpecialization<T>(int count) where T : Specialization
		{
			mStartingSpecializations.Add(new SpecializationCount(TypeList<Specialization, SpecializationList>.find<T>(), count));
		}

		/// <summary>
		/// A copy, so the caller may add to it without changing the planet.
		/// </summary>
		public ResourceAmounts getStartingResources()
		{
			return mStartingResources.clone();
		}

		public List<SpecializationCount> getStartingSpecializations()
		{
			return mStartingSpecializations;
		}

		/// <summary>
		/// Colonists in the starting crew; the bots are not counted.
		/// </summary>
		public int getStartingHumans()
		{
			int count = 0;
			foreach (SpecializationCount specializationCount in mStartingSpecializations)
			{
				if (specializationCount.getSpecialization().hasFlag(Specialization.FlagHuman))
				{
					count += specializationCount.getCount();
				}
			}
			return count;
		}

		/// <summary>
		/// Copies the definition and its environment parameters as well, so challenge modifiers
		/// change only the copy. The copies are destroyed in destroy().
		/// </summary>
		public Planet clone()
		{
			Planet planet = (Planet)MemberwiseClone();
			planet.mStartingSpecializations = new List<SpecializationCount>(mStartingSpecializations);
			planet.mStartingResources = mStartingResources.clone();
			planet.mDefinition = Object.Instantiate(mDefinition.gameObject).GetComponent<PlanetDefinition>();
			planet.mDefinition.EnvironmentParameters = Object.Instantiate(mDefinition.EnvironmentParameters);
			return planet;
		}

		/// <summary>
		/// Only for clones: destroys the copied definition objects.
		/// </summary>
		public virtual void destroy()
		{
			Object.Destroy(mDefinition.EnvironmentParameters);
			Object.Destroy(mDefinition.gameObject);
		}

		/// <summary>
		/// Replaces the starting crew and resources when the challenge gives them, applies its
		/// risk, atmosphere, light and intruder modifiers, and its terrain and environment
		/// modifiers to the definition. Call it on a clone.
		/// </summary>
		public void applyCustomParameters(Challenge challenge)
		{
			if (challenge.getStartingSpecializations() != null)
			{
				mStartingSpecializations = challenge.getStartingSpecializations();
			}
			if (challenge.getStartingResources() != null)
			{
				mStartingResources = challenge.getStartingResources();
			}

			mSandstormRisk = getQuantity(challenge, GameplayModifierType.SandstormRisk, mSandstormRisk);
			mMeteorRisk = getQuantity(challenge, GameplayModifierType.MeteorRisk, mMeteorRisk);
			mSolarFlareRisk = getQuantity(challenge, GameplayModifierType.SolarFlareRisk, mSolarFlareRisk);
			mBlizzardRisk = getQuantity(challenge, GameplayModifierType.BlizzardRisk, mBlizzardRisk);
			mThunderstormRisk = getQuantity(challenge, GameplayModifierType.ThunderstormRisk, mThunderstormRisk);
			mAtmosphereDensity = getQuantity(challenge, GameplayModifierType.AtmosphereDensity, mAtmosphereDensity);
			mLightAmount = getQuantity(challenge, GameplayModifierType.LightAmount, mLightAmount);

			GameplayModifier modifier = challenge.getGameplayModifier(GameplayModifierType.IntruderMinPrestige);
			if (modifier != null)
			{
				mIntruderMinPrestige = modifier.getFloat();
			}
			modifier = challenge.getGameplayModifier(GameplayModifierType.ExtraIntruders);
			if (modifier != null)
			{
				mExtraIntruders = modifier.getInt();
			}

			challenge.applyTerrainModifiers(mDefinition);
			challenge.applyEnvironmentModifiers(mDefinition, mDefinition.EnvironmentParameters.GetComponent<EnvironmentParameters>());

			initStrings();
		}

		private static Quantity getQuantity(Challenge challenge, GameplayModifierType type, Quantity quantity)
		{
			GameplayModifier modifier = challenge.getGameplayModifier(type);
			return modifier != null ? modifier.getQuantity() : quantity;
		}

		/// <summary>
		/// Planets whose definition is locked cannot be started yet.
		/// </summary>
		public bool isAvailable()
		{
			return !mDefinition.Locked;
		}

		public bool anyMeteorRisk()
		{
			return mMeteorRisk != Quantity.None;
		}

		public bool anyThunderstormRisk()
		{
			return mThunderstormRisk != Quantity.None;
		}

		/// <summary>
		/// Disasters a telescope can detect in advance: meteors, sandstorms, blizzards and solar
		/// flares. Thunderstorms are handled by lightning rods instead.
		/// </summary>
		public bool anyPredictableDisasters()
		{
			return mMeteorRisk != Quantity.None || mSandstormRisk != Quantity.None || mBlizzardRisk != Quantity.None || mSolarFlareRisk != Quantity.None;
		}

		public Texture2D loadTexture(TerrainTexture terrainTexture)
		{
			return ResourceUtil.load<Texture2D>(mTexures[(int)terrainTexture]);
		}

		/// <summary>
		/// The normal map sits beside the texture with a "_normal" suffix.
		/// </summary>
		public Texture2D loadNormalMap(TerrainTexture terrainTexture)
		{
			return ResourceUtil.load<Texture2D>(mTexures[(int)terrainTexture] + "_normal");
		}

		public GameObject getPrefab()
		{
			return mDefinition.Prefab;
		}

		public GameObject[] getBackdrops()
		{
			return mDefinition.Backdrops;
		}

		public PlanetDefinition getDefinition()
		{
			return mDefinition;
		}

		public string getName()
		{
			return mName;
		}

		public string getDescription()
		{
			return mDescription;
		}

		public string getDifficultyString()
		{
			return mDifficultyString;
		}

		public string getCharacteristicsString()
		{
			return mCharacteristicsString;
		}

		public char getLetter()
		{
			return mLetter;
		}

		public Quantity getAtmosphereDensity()
		{
			return mAtmosphereDensity;
		}

		public Quantity getLightAmount()
		{
			return mLightAmount;
		}

		public Quantity getSandstormRisk()
		{
			return mSandstormRisk;
		}

		public Quantity getSolarFlareRisk()
		{
			return mSolarFlareRisk;
		}

		public Quantity getMeteorRisk()
		{
			return mMeteorRisk;
		}

		public Quantity getBlizzardRisk()
		{
			return mBlizzardRisk;
		}

		public Quantity getThunderstormRisk()
		{
			return mThunderstormRisk;
		}

		public float getFlareScale()
		{
			return mFlareScale;
		}

		public float getIntruderMinPrestige()
		{
			return mIntruderMinPrestige;
		}

		public int getExtraIntruders()
		{
			return mExtraIntruders;
		}

		public int getInitialMusicTrack()
		{
			return mInitialMusicTrack;
		}

		public int getMilestonesToUnlock()
		{
			return mMilestonesToUnlock;
		}
	}
}
