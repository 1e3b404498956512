/*
 * Defines vitromeat as a small food resource of value 5 whose flags are replaced with 4.
 */
using UnityEngine;

namespace Planetbase
{
	public class Vitromeat : ResourceType
	{
		public Vitromeat()
		{
			mStatsColor = new Color32(255, 56, 56, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 5;
			mSize = ResourceType.SmallResourceSize;
			mMerchantCategory = MerchantCategory.Food;
			
			mFlags = 4;
		}
	}
}
