using UnityEngine;

namespace Planetbase
{
    public class TechMassiveStorage : Tech
    {
        /// <summary>
        /// The class name fixes the string keys, the icon path and the save name.
        /// </summary>
        public TechMassiveStorage()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Industrial;
        }
    }
}
