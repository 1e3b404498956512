/*
 * Holds a set of resource amounts for a window to draw, with its height fixed at one standard icon
 * size.
 */
using UnityEngine;

namespace Planetbase
{
	// Gui item representing a collection of resources.
	public class GuiResourceAmountsItem : GuiWindowItem
	{
		private ResourceAmounts mResourceAmounts;

		public GuiResourceAmountsItem(ResourceAmounts resourceAmounts)
		{
			mResourceAmounts = resourceAmounts;
			mHeight = GuiStyles.getIconSize();
		}

		public ResourceAmounts getResourceAmounts()
		{
			return mResourceAmounts;
		}
	}
}
