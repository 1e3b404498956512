/*
 * Sets up the gun as a small industrial resource of value 80, replacing any inherited flags with
 * 69.
 */
using UnityEngine;

namespace Planetbase
{
	public class Gun : ResourceType
	{
		public Gun()
		{
			mStatsColor = new Color32(96, 172, 178, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 80;
			mSize = ResourceType.SmallResourceSize;
			mMerchantCategory = MerchantCategory.Industrial;
			mFlags = 69;
		}
	}
}
