/*
 * Sets up medical supplies as a small medical-category resource of value 25 and overwrites the
 * inherited flags with 100.
 */
using UnityEngine;

namespace Planetbase
{
	public class MedicalSupplies : ResourceType
	{
		public MedicalSupplies()
		{
			mStatsColor = new Color32(220, 220, 220, 255);
			
			mModel = loadModel();
			mIcon = loadIcon();
			mValue = 25;
			mMerchantCategory = MerchantCategory.Medical;
			mFlags = 100;
			mSize = ResourceType.SmallResourceSize;
		}
	}
}
