/*
 * Configures the alcoholic drink, a food-category resource with one unpacked model that raises
 * morale by 0.3 over a consumption time of 90.
 */
using UnityEngine;

namespace Planetbase
{
	public class AlcoholicDrink : ResourceType
	{
		public AlcoholicDrink()
		{
			mStatsColor = new UnityEngine.Color32(255, 155, 106, 255);
			
			mModel = loadModel();
			
			mUnpackedModels = new GameObject[1];
			mUnpackedModels[0] = loadModelUnpacked(string.Empty);

			mIcon = loadIcon();
			mSize = ResourceType.DrinkResourceSize;
			mValue = 5;
			
			mStatusRecovery	= CharacterIndicator.Morale;
			mStatusRecoveryAmount = 0.3f;
			
			mConsumptionTime = 90.0f;
				
			mMerchantCategory = MerchantCategory.Food;
			
			// Keeps the base class flags and ORs more bits in.
			mFlags |= 28;
		}
	}
}
