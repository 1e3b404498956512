/*
 * Technology with value 400, in the Industrial merchant category; load runs before these fields
 * are set.
 */
using UnityEngine;

namespace Planetbase
{
    public class TechColossalPanel : Tech
    {
        public TechColossalPanel()
        {
            load();

            mValue = 400;
            mMerchantCategory = MerchantCategory.Industrial;
        }
    }
}
