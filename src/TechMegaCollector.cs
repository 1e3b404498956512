using UnityEngine;

namespace Planetbase
{
    public class TechMegaCollector : Tech
    {
        /// <summary>
        /// The class name fixes the string keys, the icon path and the save name.
        /// </summary>
        public TechMegaCollector()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Industrial;
        }
    }
}
