/*
 * Defines ore as a large raw-material resource of value 10 and leaves the inherited flags
 * unchanged.
 */
using UnityEngine;

namespace Planetbase
{
	public class Ore : ResourceType
	{
		public Ore()
		{
			mStatsColor = new Color32(137, 177, 187, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 10;
			mMerchantCategory = MerchantCategory.RawMaterial;
			mSize = ResourceType.LargeResourceSize;
		}
	}
}
