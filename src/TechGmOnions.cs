/*
 * Technology with value 400, in the Food merchant category; load runs first.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechGmOnions : Tech
    {
        public TechGmOnions()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Food;
        }
    }
}
