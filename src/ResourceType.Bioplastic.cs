/*
 * Sets up bioplastic as a large industrial resource of value 10 that adds the Used flag to the
 * flags it inherits.
 */
using UnityEngine;

namespace Planetbase
{
	public class Bioplastic : ResourceType
	{
		public Bioplastic()
		{
			mStatsColor = new Color32(185, 253, 5, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 10;
			mSize = ResourceType.LargeResourceSize;
			mMerchantCategory = MerchantCategory.Industrial;
			mFlags |= ResourceType.EFlags.Used;
		}
	}
}
