/*
 * Technology with value 400, in the Industrial merchant category; load runs first.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechFarmDome : Tech
    {
        public TechFarmDome()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Industrial;
        }
    }
}
