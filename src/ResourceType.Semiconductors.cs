/*
 * Sets up semiconductors as a small electronics resource of value 40 that ORs 196 into its
 * inherited flags.
 */
using UnityEngine;

namespace Planetbase
{
	public class Semiconductors : ResourceType
	{
		public Semiconductors()
		{
			mStatsColor = new Color32(96, 172, 178, 25);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 40;
			mSize = ResourceType.SmallResourceSize;
			mMerchantCategory = MerchantCategory.Electronics;
			mFlags |= 196;
		}
	}
}
