/*
 * Defines planet class S with planet4 keys and assets: low atmosphere, variable light,
 * thunderstorms as its only high hazard, and twelve milestones to unlock, the most of these
 * planets.
 */
using UnityEngine;

namespace Planetbase
{
	public class PlanetClassS : Planet
	{
		public PlanetClassS() : base()
		{
			mName = StringList.get("planet4_name");
			mDifficultyString = StringList.get("planet4_difficulty");
			mDescription = StringList.get("planet4_description");
			mDefinition = ResourceUtil.loadPrefab("Prefabs/Planets/PrefabPlanetDefinition4").GetComponent<PlanetDefinition>();

			mAtmosphereDensity = Quantity.Low;
			// S is the only one of these planets whose light amount is Variable.
			mLightAmount = Quantity.Variable;
			mSandstormRisk = Quantity.None;
			mSolarFlareRisk = Quantity.None;
			mMeteorRisk = Quantity.None;
			mThunderstormRisk = Quantity.High;
			mMilestonesToUnlock = 12;
			
			// The starting crew totals five and includes no medic, which makes S the only planet
			// here without one.
			addStartingSpecialization<Worker>(2);
			addStartingSpecialization<Biologist>(1);
			addStartingSpecialization<Engineer>(1);
			addStartingSpecialization<Carrier>(1);
			addStartingResource<Metal>(30);
			addStartingResource<Bioplastic>(25);
			addStartingResource<Meal>(20);
			addStartingResource<Spares>(5);
			addStartingResource<MedicalSupplies>(5);
			
			mTexures = new string[]
			{
				"Terrain/Planet4/flat1",
				"Terrain/Planet4/flat2",
				"Terrain/Planet4/slope",
				"Terrain/Planet4/foundations"
			};
			
			mLetter = 'S';

			mIntruderMinPrestige = 0.1f;
			mInitialMusicTrack = 4;
			mExtraIntruders = 1;
			initStrings();
			mFlareScale = 2;
		}
	}
}
