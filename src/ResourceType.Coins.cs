/*
 * Defines coins as a resource with no model and value 1, whose flags are only Inmaterial.
 */
using UnityEngine;

namespace Planetbase
{
	public class Coins : ResourceType
	{
		public Coins()
		{
			mStatsColor = new Color32(106, 171, 105, 255);
			
			mModel = null;
			mIcon = loadIcon();
			mValue = 1;
			mFlags = ResourceType.EFlags.Inmaterial;
		}
	}
}
