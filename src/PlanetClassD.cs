/*
 * Defines planet class D by filling the base Planet fields in its constructor: localized texts
 * under planet1 keys, a definition prefab, environment levels, a starting crew and stock, terrain
 * textures, its letter, an intruder prestige threshold and a music track.
 */
using UnityEngine;

namespace Planetbase
{
	public class PlanetClassD : Planet
	{
		public PlanetClassD() : base()
		{
			mName = StringList.get("planet1_name");
			mDifficultyString = StringList.get("planet1_difficulty");
			mDescription = StringList.get("planet1_description");
			mDefinition = ResourceUtil.loadPrefab("Prefabs/Planets/PrefabPlanetDefinition1").GetComponent<PlanetDefinition>();
			
			mAtmosphereDensity = Quantity.High;
			mLightAmount = Quantity.High;
			mSandstormRisk = Quantity.High;
			mSolarFlareRisk = Quantity.None;
			mMeteorRisk = Quantity.Low;
			// The starting crew totals nine: three workers, two biologists and one each of four
			// other specialisations.
			addStartingSpecialization<Worker>(3);
			addStartingSpecialization<Biologist>(2);
			addStartingSpecialization<Engineer>(1);
			addStartingSpecialization<Medic>(1);
			addStartingSpecialization<Carrier>(1);
			addStartingSpecialization<Constructor>(1);
			addStartingResource<Metal>(35);
			addStartingResource<Bioplastic>(30);
			addStartingResource<Meal>(25);
			addStartingResource<Spares>(10);
			addStartingResource<MedicalSupplies>(10);
			
			mTexures = new string[]
			{
				"Terrain/Planet1/flat1",
				"Terrain/Planet1/flat2",
				"Terrain/Planet1/slope",
				"Terrain/Planet1/foundations"
			};
			
			// PlanetManager.getIndexFromClass compares this letter with an uppercased first
			// character, so it must stay uppercase.
			mLetter = 'D';

			mIntruderMinPrestige = 0.15f;
			mInitialMusicTrack = 0;

			initStrings();
		}
	}
}
