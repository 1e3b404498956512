/*
 * Configures meals, a small food resource of value 5 that raises nutrition by 0.4 over a
 * consumption time of 30.
 */
using UnityEngine;

namespace Planetbase
{
	public class Meal : ResourceType
	{
		public Meal()
		{
			mStatsColor = new UnityEngine.Color32(252, 165, 122, 255);
			
			mModel = loadModel();
			
			// Four unpacked model variants, indexed 0 to 3 as Basic, Salad, Pasta and Burger.
			mUnpackedModels = new GameObject[4];
			mUnpackedModels[0] = loadModelUnpacked("Basic");
			mUnpackedModels[1] = loadModelUnpacked("Salad");
			mUnpackedModels[2] = loadModelUnpacked("Pasta");
			mUnpackedModels[3] = loadModelUnpacked("Burger");

			mIcon = loadIcon();
			mSize = ResourceType.SmallResourceSize;
			mValue = 5;
			
			mStatusRecovery	= CharacterIndicator.Nutrition;
			mStatusRecoveryAmount = 0.4f;
			
			mConsumptionTime = 30.0f;
				
			mMerchantCategory = MerchantCategory.Food;
			
			mFlags |= 20;
		}
	}
}
