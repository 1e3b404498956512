/*
 * Technology with value 400, in the Industrial merchant category; load runs before these fields
 * are set.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechGoliathTurbine : Tech
    {
        public TechGoliathTurbine()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Industrial;
        }
    }
}
