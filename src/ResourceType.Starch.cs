/*
 * Sets up starch as a large raw-material resource of value 5 with its inherited flags unchanged.
 */
using UnityEngine;

namespace Planetbase
{
	public class Starch : ResourceType
	{
		public Starch()
		{
			mStatsColor = new Color32(241, 229, 134, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 5;
			mSize = ResourceType.LargeResourceSize;
			mMerchantCategory = MerchantCategory.RawMaterial;
		}
	}
}
