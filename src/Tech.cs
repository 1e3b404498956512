/*
 * Base class for purchasable technologies. Derived constructors call load first and then set their
 * value and merchant category. load derives an id by removing "Tech" from the class name, then
 * builds the localization keys "tech_" plus the lowercased id, with a "_description" variant, and
 * an icon path from the same id. Because the name and description are resolved through StringList,
 * missing keys show up as bracketed key text.
 */
using UnityEngine;

namespace Planetbase
{
    public class Tech : Localizable
    {
        protected int mValue;

        protected Texture2D mIcon;
        protected string mName;
        protected string mDescription;
        protected MerchantCategory mMerchantCategory;

        public Tech()
        {
        }

        protected void load()
        {
            initStrings();

            mIcon = ResourceUtil.loadIconColor("Techs/icon_" + Util.camelCaseToLowercase(getTypeId()), Color.cyan);
        }

        /// <summary>
        /// Public and separate from load, so the name and description can be re-read without
        /// reloading the icon.
        /// </summary>
        public void initStrings()
        {
            mName = StringList.get("tech_" + Util.camelCaseToLowercase(getTypeId()));
            mDescription = StringList.get("tech_" + Util.camelCaseToLowercase(getTypeId()) + "_description");
        }

        string getTypeId()
        {
            // Replace removes every occurrence of "Tech" in the class name, not just the prefix.
            return GetType().Name.Replace("Tech", string.Empty);
        }

        public string getName()
        {
            return mName;
        }

        public string getDescription()
        {
            return mDescription;
        }

        public Texture2D getIcon()
        {
            return mIcon;
        }

        public int getValue()
        {
            return mValue;
        }

        public MerchantCategory getMerchantCategory()
        {
            return mMerchantCategory;
        }
    }
}
