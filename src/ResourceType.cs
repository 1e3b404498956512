using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// A kind of material (ore, metal, meals, coins...). Subclass constructors set the protected
	/// fields; models, icon and strings are found by the class name.
	/// </summary>
	public abstract class ResourceType : Localizable
	{
		/// <summary>
		/// Bits of mFlags, tested with hasFlag.
		/// </summary>
		public static class EFlags
		{
			/// <summary>Kept as a count (coins), never as an object in the world.</summary>
			public const int Inmaterial = 2;
			/// <summary>Used up by constructions, so part of the total may not be usable.</summary>
			public const int Used = 128;
		}

		public static readonly Vector3 LargeResourceSize = new Vector3(1.0f, 0.5f, 1.0f);
		public static readonly Vector3 SmallResourceSize = new Vector3(0.5f, 0.25f, 0.5f);
		public static readonly Vector3 DrinkResourceSize = new Vector3(0.25f, 0.3f, 0.25f);

		protected GameObject mModel;
		protected GameObject[] mUnpackedModels;
		protected Texture2D mIcon;
		protected int mValue;
		protected Vector3 mSize;
		protected int mFlags;
		protected Color mStatsColor;
		protected MerchantCategory mMerchantCategory;
		/// <summary>Count means the resource restores no indicator.</summary>
		protected CharacterIndicator mStatusRecovery = CharacterIndicator.Count;
		protected float mStatusRecoveryAmount;
		protected float mConsumptionTime;

		private string mName;
		private string mNamePlural;
		private int mTypeIndex;

		protected ResourceType()
		{
			initStrings();
		}

		/// <summary>
		/// Keys are "resource_" plus the class name in lowercase (e.g. resource_medical_supplies),
		/// the plural adds "_plural" and falls back to the name.
		/// </summary>
		public void initStrings()
		{
			string key = "resource_" + Util.camelCaseToLowercase(GetType().Name);
			mName = StringList.get(key);
			mNamePlural = StringList.exists(key + "_plural") ? StringList.get(key + "_plural") : mName;
		}

		protected GameObject loadModel()
		{
			return ResourceUtil.loadPrefab("Prefabs/Resources/Prefab" + GetType().Name);
		}

		/// <summary>
		/// The model shown while it is consumed, e.g. PrefabMealUnpackedSalad.
		/// </summary>
		protected GameObject loadModelUnpacked(string name)
		{
			return ResourceUtil.loadPrefab("Prefabs/Resources/Prefab" + GetType().Name + "Unpacked" + name);
		}

		protected Texture2D loadIcon()
		{
			return ResourceUtil.loadIconColor("Resources/icon_" + Util.camelCaseToLowercase(GetType().Name));
		}

		public static bool isMealSubtype(ResourceSubtype subtype)
		{
			return subtype >= ResourceSubtype.Basic && subtype <= ResourceSubtype.Burger;
		}

		public string getName()
		{
			return mName;
		}

		public string getNamePlural()
		{
			return mNamePlural;
		}

		public GameObject getModel()
		{
			return mModel;
		}

		/// <summary>
		/// Meals have one unpacked model per meal subtype, in the order Basic, Salad, Pasta,
		/// Burger; other types use the first. Null when the type has none.
		/// </summary>
		public GameObject getUnpackedModel(ResourceSubtype subtype)
		{
			if (mUnpackedModels == null)
			{
				return null;
			}

			int index = isMealSubtype(subtype) ? subtype - ResourceSubtype.Basic : 0;
			return mUnpackedModels[Mathf.Min(index, mUnpackedModels.Length - 1)];
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}

		public int getValue()
		{
			return mValue;
		}

		public Vector3 getSize()
		{
			return mSize;
		}

		public bool hasFlag(int flag)
		{
			return (mFlags & flag) != 0;
		}

		public bool isInmaterial()
		{
			return hasFlag(EFlags.Inmaterial);
		}

		public Color getStatsColor()
		{
			return mStatsColor;
		}

		public MerchantCategory getMerchantCategory()
		{
			return mMerchantCategory;
		}

		public CharacterIndicator getStatusRecovery()
		{
			return mStatusRecovery;
		}

		public float getStatusRecoveryAmount()
		{
			return mStatusRecoveryAmount;
		}

		public float getConsumptionTime()
		{
			return mConsumptionTime;
		}

		/// <summary>
		/// Position in ResourceTypeList, used for sorting.
		/// </summary>
		public int getTypeIndex()
		{
			return mTypeIndex;
		}

		public void setTypeIndex(int typeIndex)
		{
			mTypeIndex = typeIndex;
		}
	}
}
