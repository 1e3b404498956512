/*
 * Defines medicinal plants as a small medical resource of value 10, shown in white, with flags set
 * to 4.
 */
using UnityEngine;

namespace Planetbase
{
	public class MedicinalPlants : ResourceType
	{
		public MedicinalPlants()
		{
			mStatsColor = UnityEngine.Color.white;
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 10;
			mSize = ResourceType.SmallResourceSize;
			mMerchantCategory = MerchantCategory.Medical;
			
			mFlags = 4;
		}
	}
}
