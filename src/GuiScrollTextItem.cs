/*
 * A scrollable text row that stores its text, a scroll offset its drawer reads and writes back,
 * and a boxed-style flag.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class GuiScrollTextItem : GuiWindowItem
    {
        private String mText;
        private Vector2 mScrollPosition = Vector2.zero;
        private bool mBoxed;

        public GuiScrollTextItem(String text)
        {
            mText = text;

            if (mText != null)
            {
                // Turns literal backslash-n pairs from string data into real line breaks.
                mText = mText.Replace("\\n", "\n");
            }

            // mHeight already holds the small icon size from the base field initializer, so the
            // default is eight times that; setHeight can replace it.
            mHeight *= 8.0f;
        }

        public String getText()
        {
            return mText;
        }

        public Vector2 getScrollPosition()
        {
            return mScrollPosition;
        }

        public void setScrollPosition(Vector2 scrollPostion)
        {
            mScrollPosition = scrollPostion;
        }

        public override float calculateTotalHeight()
        {
            return mHeight + GuiStyles.getIconMargin();
        }

        public void setBoxed(bool boxed)
        {
            mBoxed = boxed;
        }

        public bool isBoxed()
        {
            return mBoxed;
        }
    }
}
