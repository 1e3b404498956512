/*
 * Defines spares as a large industrial resource of value 15 that ORs 96 into its inherited flags.
 */
using UnityEngine;

namespace Planetbase
{
	public class Spares : ResourceType
	{
		public Spares()
		{
			mStatsColor = new Color32(96, 172, 178, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 15;
			mMerchantCategory = MerchantCategory.Industrial;
			mSize = ResourceType.LargeResourceSize;
			mFlags |= 96;
		}
	}
}
