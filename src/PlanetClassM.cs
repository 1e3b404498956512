/*
 * Defines planet class M with planet3 keys and assets: no atmosphere, high solar flare and meteor
 * risk, a smaller starting crew and stock, and extra intruder and flare settings.
 */
using UnityEngine;

namespace Planetbase
{
	public class PlanetClassM : Planet
	{
		public PlanetClassM() : base()
		{
			mName = StringList.get("planet3_name");
			mDifficultyString = StringList.get("planet3_difficulty");
			mDescription = StringList.get("planet3_description");
			mDefinition = ResourceUtil.loadPrefab("Prefabs/Planets/PrefabPlanetDefinition3").GetComponent<PlanetDefinition>();

			mAtmosphereDensity = Quantity.None;
			mLightAmount = Quantity.High;
			mSandstormRisk = Quantity.None;
			mSolarFlareRisk = Quantity.High;
			mMeteorRisk = Quantity.High;
			mMilestonesToUnlock = 8;
			
			// The starting crew totals six: two workers and one each of four other
			// specialisations.
			addStartingSpecialization<Worker>(2);
			addStartingSpecialization<Biologist>(1);
			addStartingSpecialization<Engineer>(1);
			addStartingSpecialization<Medic>(1);
			addStartingSpecialization<Carrier>(1);
			addStartingResource<Metal>(30);
			addStartingResource<Bioplastic>(25);
			addStartingResource<Meal>(20);
			addStartingResource<Spares>(5);
			addStartingResource<MedicalSupplies>(5);
			
			mTexures = new string[]
			{
				"Terrain/Planet3/flat1",
				"Terrain/Planet3/flat2",
				"Terrain/Planet3/slope",
				"Terrain/Planet3/foundations"
			};
			
			mLetter = 'M';

			mIntruderMinPrestige = 0.1f;
			mInitialMusicTrack = 3;
			// Of these planets, only M and S set mExtraIntruders and mFlareScale, so D and F keep
			// the base values.
			mExtraIntruders = 1;
			initStrings();
			mFlareScale = 2;
		}
	}
}
