using UnityEngine;

namespace Planetbase
{
    public class TechSuperExtractor : Tech
    {
        /// <summary>
        /// Renaming this class changes its string keys, its icon and its saved name.
        /// </summary>
        public TechSuperExtractor()
        {
            load();

            mValue = 200;
            mMerchantCategory = MerchantCategory.Electronics;
        }
    }
}
