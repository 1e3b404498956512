/*
 * A confirm button entry that stores a callback, the argument to pass it, and bit flags for its
 * drawer to test.
 */
using System;

namespace Planetbase
{
    public class GuiConfirmItem : GuiWindowItem
    {
        public const int FlagSilentYes = 1;
        /// <summary>
        /// NoDefaultSound is the same bit as FlagSilentYes, so testing either name gives the same
        /// answer.
        /// </summary>
        public static class EFlags { public const int NoDefaultSound = FlagSilentYes; }

        private int mFlags;
        private Object mParameter;
        private GuiDefinitions.Callback mCallback;

        public GuiConfirmItem(GuiDefinitions.Callback callback, Object parameter, int flags)
        {
            mCallback = callback;
            mParameter = parameter;
            mFlags = flags;
        }

        public void callback()
        {
            mCallback(mParameter);
        }

        public bool hasFlag(int flag)
        {
            return (mFlags & flag) != 0;
        }
    }
}
