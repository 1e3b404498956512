/*
 * The general label row used for window titles and text; it carries text, an optional icon,
 * tooltip, colour, font size, flags and sound for its drawer. Attaching a shared RefBool makes it
 * a checkbox, and attaching a callback with its argument makes it clickable; either can be set
 * after construction.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class GuiLabelItem : GuiWindowItem
    {
        public const int FlagNobackground = 1;
        /// <summary>
        /// NoIcon is the same bit as FlagNobackground, so both names test one flag.
        /// </summary>
        public static class EFlags { public const int NoIcon = FlagNobackground; }

        private SoundDefinition mSoundDefinition;
        private Texture2D mIcon;
        private String mText;
        private String mTooltip;
        private Color mColor;
        private int mFlags;
        private FontSize mFontSize = FontSize.Normal;
        private String mMultiClickId;

        /// <summary>
        /// A shared RefBool rather than a copy, so toggling writes straight back to the owner's
        /// flag; null means the label is not a checkbox.
        /// </summary>
        private RefBool mTicked;

        private GuiDefinitions.Callback mCallback;
        private object mCallbackParameter;

        public GuiLabelItem(String text, Texture2D icon = null, String tooltip = null, int flags = 0, FontSize fontSize = FontSize.Normal)
        {
            mIcon = icon;
            mText = text;
            mTooltip = tooltip;
            mColor = Color.white;
            mFlags = flags;
            mFontSize = fontSize;
        }

        public void addCheckbox(RefBool ticked, GuiDefinitions.Callback callback = null, object callbackParameter = null)
        {
            mTicked = ticked;
            // addCheckbox and addCallback write the same callback slot, so whichever is called
            // last wins.
            mCallback = callback;
            mCallbackParameter = callbackParameter;
        }

        public void addCallback(GuiDefinitions.Callback callback, object callbackParameter = null)
        {
            mCallback = callback;
            mCallbackParameter = callbackParameter;
        }

        public Texture2D getIcon()
        {
            return mIcon;
        }

        public String getText()
        {
            return mText;
        }

        public String getTooltip()
        {
            return mTooltip;
        }

        public bool isTicked()
        {
            // Only valid once addCheckbox has supplied a RefBool, since this reads through
            // mTicked.
            return mTicked.get();
        }

        public void setTicked(bool ticked)
        {
            mTicked.set(ticked);
        }

        public bool isCheckbox()
        {
            return mTicked != null;
        }

        public bool hasCallback()
        {
            // Callers check this before invokeCallback, which calls the delegate without a null
            // test.
            return mCallback != null;
        }

        public void invokeCallback()
        {
            // The parameter stored with the callback is passed unchanged.
            mCallback(mCallbackParameter);
        }

        public void setTooltip(String tooltip)
        {
            mTooltip = tooltip;
        }

        public void setColor(Color color)
        {
            mColor = color;
        }

        public Color getColor()
        {
            return mColor;
        }

        public bool hasFlag(int flag)
        {
            return (mFlags & flag) != 0;
        }

        public void setFontSize(FontSize fontSize)
        {
            mFontSize = fontSize;
        }

        public FontSize getFontSize()
        {
            return mFontSize;
        }

        public void setSoundDefinition(SoundDefinition soundDefinition)
        {
            mSoundDefinition = soundDefinition;
        }

        public SoundDefinition getSoundDefinition()
        {
            return mSoundDefinition;
        }

        public String getMultiClickId()
        {
            return mMultiClickId;
        }

        public void setMultiClickId(String multiClickId)
        {
            mMultiClickId = multiClickId;
        }

        public void setText(String text)
        {
            mText = text;
        }
    }
}
