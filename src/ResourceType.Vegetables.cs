/*
 * Defines vegetables as a small food resource of value 5 whose flags are replaced with 4.
 */
using UnityEngine;

namespace Planetbase
{
	public class Vegetables : ResourceType
	{
		public Vegetables()
		{
			mStatsColor = new Color32(255, 102, 56, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 5;
			mSize = ResourceType.SmallResourceSize;
			mMerchantCategory = MerchantCategory.Food;
			
			mFlags = 4;
		}
	}
}
