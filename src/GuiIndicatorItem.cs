/*
 * A window row that holds one replaceable Indicator reference for its drawer to display.
 */
using UnityEngine;

namespace Planetbase
{
    public class GuiIndicatorItem : GuiWindowItem
    {
        private Indicator mIndicator;

        public GuiIndicatorItem(Indicator indicator)
        {
            mIndicator = indicator;
        }

        public Indicator getIndicator()
        {
            return mIndicator;
        }

        public void setIndicator(Indicator indicator)
        {
            mIndicator = indicator;
        }
    }
}
