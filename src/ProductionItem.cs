using UnityEngine;

namespace Planetbase
{
	/*! \brief A valid production item, including name and icon texture
	 */
	public class ProductionItem
	{
		private string mName;								///< Name of the production item, e.g. "Water" or "Dosh".
		private Texture2D mIcon;							///< Texture to display in select boxes etc.
		private Specialization mBotType;				///< Bot type (for specialization producers only).
		private ResourceType mResourceType;				///< Resource type - can be set even if the actual production item is another type.
		private ResourceSubtype mSubtype;				///< Resource subtype (if specified).

		/// <summary>
		/// Uses the subtype icon when a file for it exists, and otherwise falls back to the
		/// resource icon. For example, a subtype named FooBar is looked up as "icon_" plus
		/// camelCaseToLowercase of "FooBar".
		/// </summary>
		public ProductionItem(ResourceType resourceType, ResourceSubtype subtype = ResourceSubtype.None)
		{
			mResourceType = resourceType;
			mSubtype = subtype;

			if (mSubtype != ResourceSubtype.None)
			{
				string resourceName = Util.camelCaseToLowercase(mSubtype.ToString());
				if (ResourceUtil.iconExists("Resources/Subtypes/icon_" + resourceName))
				{
					mIcon = Util.applyColor(ResourceUtil.loadIcon("Resources/Subtypes/icon_" + resourceName));
				}
				else
				{
					mIcon = mResourceType.getIcon();
				}
			}
			else
			{
				mIcon = mResourceType.getIcon();
			}

			initStrings();
		}

		public ProductionItem(Specialization specialization)
		{
			mBotType = specialization;
			mIcon = specialization.getIcon();

			initStrings();
		}

		/// <summary>
		/// A non-null resource type takes precedence, so a bot item must leave it null. The name is
		/// built from the subtype string key.
		/// </summary>
		public void initStrings()
		{
			if (mResourceType != null)
			{
				mName = mResourceType.getName();
				if (mSubtype != ResourceSubtype.None)
				{
					string subtypeName = Util.camelCaseToLowercase(mSubtype.ToString());
					mName += " (" + StringList.get("resource_subtype_" + subtypeName) + ")";
				}
			}
			else
			{
				mName = mBotType.getName(Human.Gender.Unknown);
			}
		}

		public ResourceType getResourceType()
		{
			return mResourceType;
		}

		public ResourceSubtype getSubtype()
		{
			return mSubtype;
		}

		public string getName()
		{
			return mName;
		}

		public Specialization getBotType()
		{
			return mBotType;
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}
	}
}
