/*
 * Defines planet class F the same way as the other planet classes, using planet2 keys and assets,
 * a high blizzard risk, no sandstorm or meteor risk, and a milestone count of four.
 */
using UnityEngine;

namespace Planetbase
{
	public class PlanetClassF : Planet
	{
		public PlanetClassF() : base()
		{
			mName = StringList.get("planet2_name");
			mDifficultyString = StringList.get("planet2_difficulty");
			mDescription = StringList.get("planet2_description");
			mDefinition = ResourceUtil.loadPrefab("Prefabs/Planets/PrefabPlanetDefinition2").GetComponent<PlanetDefinition>();

			mAtmosphereDensity = Quantity.High;
			mLightAmount = Quantity.Low;
			mSandstormRisk = Quantity.None;
			mBlizzardRisk = Quantity.High;
			// Solar flare risk is not set here, so it keeps whatever value the base Planet
			// constructor gives it.
			mMeteorRisk = Quantity.None;
			mMilestonesToUnlock = 4;
			
			// The starting crew totals eight, with two each of workers, biologists and engineers.
			addStartingSpecialization<Worker>(2);
			addStartingSpecialization<Biologist>(2);
			addStartingSpecialization<Engineer>(2);
			addStartingSpecialization<Medic>(1);
			addStartingSpecialization<Carrier>(1);
			addStartingResource<Metal>(30);
			addStartingResource<Bioplastic>(25);
			addStartingResource<Meal>(20);
			addStartingResource<Spares>(10);
			addStartingResource<MedicalSupplies>(5);
			
			mTexures = new string[]
			{
				"Terrain/Planet2/flat1",
				"Terrain/Planet2/flat2",
				"Terrain/Planet2/slope",
				"Terrain/Planet2/foundations"
			};
			
			mLetter = 'F';

			mIntruderMinPrestige = 0.125f;
			mInitialMusicTrack = 1;

			initStrings();
		}
	}
}
