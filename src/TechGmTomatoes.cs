/*
 * Technology with value 400, in the Food merchant category; load runs first.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechGmTomatoes : Tech
    {
        public TechGmTomatoes()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Food;
        }
    }
}
