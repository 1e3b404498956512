using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// One entry of the resource panel: a type with its total and free amounts, and the content
	/// (amount, icon, tooltip) drawn for it.
	/// </summary>
	public class ResourceInfo
	{
		private ResourceType mResourceType;
		private int mAmount;
		private int mFreeAmount;
		private GUIContent mContent = new GUIContent();

		public ResourceInfo(ResourceType resourceType, int amount, int freeAmount)
		{
			setAmount(resourceType, amount, freeAmount);
		}

		/// <summary>
		/// The tooltip gives the usable amount too when some of a Used type is not free.
		/// </summary>
		public void setAmount(ResourceType resourceType, int amount, int freeAmount)
		{
			mResourceType = resourceType;
			mAmount = amount;
			mFreeAmount = freeAmount;

			mContent.text = amount.ToString();
			mContent.image = resourceType.getIcon();
			if (resourceType.hasFlag(ResourceType.EFlags.Used) && amount != freeAmount)
			{
				mContent.tooltip = StringList.get("tooltip_resource_usable", resourceType.getName(), amount.ToString(), freeAmount.ToString());
			}
			else
			{
				mContent.tooltip = resourceType.getName();
			}
		}

		public ResourceType getResourceType()
		{
			return mResourceType;
		}

		public int getAmount()
		{
			return mAmount;
		}

		public int getFreeAmount()
		{
			return mFreeAmount;
		}

		public GUIContent getContent()
		{
			return mContent;
		}
	}
}
