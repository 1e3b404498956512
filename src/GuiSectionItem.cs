/*
 * A section header row one medium icon tall.
 */
using System;

namespace Planetbase
{
    public class GuiSectionItem : GuiWindowItem
    {
        private String mText;

        public GuiSectionItem(String text)
        {
            mText = text;
            mHeight = GuiStyles.getIconSizeMedium();
        }

        public override float calculateTotalHeight()
        {
            // The base total (own height plus 25% plus any children) with one icon margin added.
            return base.calculateTotalHeight() + GuiStyles.getIconMargin();
        }

        public String getText()
        {
            return mText;
        }
    }
}
