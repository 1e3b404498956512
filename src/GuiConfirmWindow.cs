/*
 * Builds a confirmation dialog with a "confirm" title row, the message at double height, optional
 * resource costs, spacing, and a confirm item that calls okCallback with the given parameter and
 * flags.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class GuiConfirmWindow : GuiWindow
    {
        private float mWidth;

        public GuiConfirmWindow(String text, GuiDefinitions.Callback okCallback, object parameter = null, ResourceAmounts resourceAmounts = null, int flags = 0)
            : base(new GuiLabelItem(StringList.get("confirm")))
        {
            mRootItem.addChild(new GuiWindowSpacing(1.0f));
            GuiLabelItem textItem = new GuiLabelItem(text);
            textItem.setHeight(textItem.getHeight() * 2.0f);
            mRootItem.addChild(textItem);
            if (resourceAmounts != null)
            {
                mRootItem.addChild(new GuiResourceAmountsItem(resourceAmounts));
            }
            mRootItem.addChild(new GuiWindowSpacing(1.0f));
            GuiConfirmItem itemYes = new GuiConfirmItem(okCallback, parameter, flags);
            itemYes.setHeight(GuiStyles.getIconSizeMedium());
            mRootItem.addChild(itemYes);

            // base.getWidth() calls the GuiWindow version (40% of screen height) directly; the
            // override would only return mWidth, which is still zero here.
            mWidth = base.getWidth();
        }

        public void setTitle(String title)
        {
            mRootItem.setText(title);
        }

        public void setWidth(float width)
        {
            mWidth = width;
        }

        public override float getWidth()
        {
            return mWidth;
        }
    }
}
