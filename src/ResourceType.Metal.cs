/*
 * Sets up metal as a large industrial resource of value 15 that adds the Used flag to its
 * inherited flags.
 */
using UnityEngine;

namespace Planetbase
{
	public class Metal : ResourceType
	{
		public Metal()
		{
			mStatsColor = new Color32(0, 164, 244, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mSize = ResourceType.LargeResourceSize;
			mValue = 15;
			mMerchantCategory = MerchantCategory.Industrial;
			mFlags |= ResourceType.EFlags.Used;
		}
	}
}
