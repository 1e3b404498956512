/*
 * A clickable button row for GUI windows; it stores label text, font and an optional sound for its
 * drawer, and on click consumes the current event before running its callback with a null
 * argument.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public class GuiButtonItem : GuiWindowItem
    {
        private SoundDefinition mSoundDefinition;
        private String mText;
        private FontType mFontType;

        private GuiDefinitions.Callback mCallback;

        public GuiButtonItem(String text, GuiDefinitions.Callback callback, FontType fontType = FontType.Normal)
        {
            mText = text;
            mCallback = callback;
            mFontType = fontType;
            // One medium icon tall, replacing the small-icon default set by the base item.
            mHeight = GuiStyles.getIconSizeMedium();
        }

        public override float calculateTotalHeight()
        {
            // A fixed icon margin replaces the base 25% margin, and children are not counted.
            return mHeight + GuiStyles.getIconMargin();
        }

        public String getText()
        {
            return mText; 
        }

        public void callback()
        {
            // Marking the IMGUI event used stops other controls from also handling this click.
            Event.current.Use();
            mCallback(null);
        }

        public FontType getFontType()
        {
            return mFontType;
        }

        public void setSoundDefinition(SoundDefinition soundDefinition)
        {
            mSoundDefinition = soundDefinition;
        }

        public SoundDefinition getSoundDefinition()
        {
            return mSoundDefinition;
        }
    }
}
