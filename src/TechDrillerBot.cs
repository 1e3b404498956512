/*
 * Technology with value 200, in the Electronics merchant category; load runs before these fields
 * are set.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechDrillerBot : Tech
    {
        public TechDrillerBot()
        {
            load();

            mValue = 200;
            mMerchantCategory = MerchantCategory.Electronics;
        }
    }
}
