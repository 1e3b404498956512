using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// GUI window class. 
    /// Implements a window with a tree of rows.
    /// Extended by other window classes for specific types of windows.
    /// </summary>
    public class GuiWindow
    {
        /// <summary>
        /// Exclusivity types of the window.
        /// </summary>
        /// <see cref="getExclusivity"/>
        public enum Exclusivity
        {
            /// <summary>
            /// Window does not inhibit the player's control over the camera.
            /// </summary>
            NonExclusive,

            /// <summary>
            /// Window inhibits the player's control over the camera.
            /// </summary>
            Exclusive,

            /// <summary>
            /// Window inhibits the player's control over the camera while interacting with it
            /// but the player can still move the camera if the cursor does not hover over the window.
            /// </summary>
            PartiallyExclusive
        }

        protected GuiLabelItem          mRootItem;
        protected string                mHelpId;
        /// <summary>
        /// -1 marks the height as not yet calculated; see getHeight.
        /// </summary>
        private float                   mHeight = -1;
        private GuiDefinitions.Callback mOnCancelCallback;
        private object                  mCallbackParameter;

        /// <summary>
        /// GuiWindow constructor.
        /// </summary>
        /// <seealso cref="GuiLabelItem"/>
        public GuiWindow(GuiLabelItem rootItem, GuiDefinitions.Callback onCancelCallback = null, object callbackParameter = null)
        {
            mRootItem = rootItem;
            // Forces the title row to medium icon height; the text/icon constructor skips this
            // step.
            mRootItem.setHeight(GuiStyles.getIconSizeMedium());
            mOnCancelCallback = onCancelCallback;
            mCallbackParameter = callbackParameter;
        }

        /// <summary>
        /// GuiWindow constructor.
        /// </summary>
        public GuiWindow(string text, Texture2D icon, GuiDefinitions.Callback onCancelCallback = null, object callbackParameter = null)
        {
            mRootItem = new GuiLabelItem(text, icon, "");
            mOnCancelCallback = onCancelCallback;
            mCallbackParameter = callbackParameter;
        }

        /// <summary>
        /// Get the window's cancel callback.
        /// </summary>
        public GuiDefinitions.Callback getOnCancelCallback()
        {
            return mOnCancelCallback;
        }

        /// <summary>
        /// Sets the window's cancel callback.
        /// </summary>
        public void setOnCancelCallback(GuiDefinitions.Callback callback = null)
        {
            mOnCancelCallback = callback;
        }

        /// <summary>
        /// Gets the top row item of the window.
        /// </summary>
        /// <returns> The top row item of the window. </returns>
        public GuiLabelItem getRootItem()
        {
            return mRootItem;
        }

        /// <summary>
        /// Gets the height of the window in pixels, calculated once from the root item's total height.
        /// </summary>
        /// <returns>Window's height.</returns>
        /// <seealso cref="getWidth"/>
        public float getHeight()
        {
            if (mHeight == -1)
            {
                // Cached on first call, so children added or resized afterwards do not change the
                // window height.
                mHeight = mRootItem.calculateTotalHeight();
            }
            return mHeight;
        }

        /// <summary>
        /// Gets the width of the window in pixels.
        /// </summary>
        /// <returns>Window's width.</returns>
        /// <seealso cref="getHeight"/>
        public virtual float getWidth()
        {
            return Screen.height * 0.4f;
        }

        /// <summary>
        /// Gets the X position of the window, centered horizontally on the screen.
        /// </summary>
        /// <returns>The X position of the window.</returns>
        /// <seealso cref="getY"/>
        public float getX()
        {
            // Uses the virtual getWidth, so subclasses that override the width still stay
            // centered.
            return (Screen.width - getWidth()) * 0.5f;
        }

        /// <summary>
        /// Gets the Y position of the window, centered vertically on the screen.
        /// </summary>
        /// <returns>The Y position of the window.</returns>
        /// <seealso cref="getX"/>
        public float getY()
        {
            return (Screen.height - getHeight()) * 0.5f;
        }

        /// <summary>
        /// Called when the window is cancelled. Invokes the cancel callback, if any.
        /// </summary>
        public virtual void onCancel()
        {
            if (mOnCancelCallback != null)
            {
                mOnCancelCallback(mCallbackParameter);
            }
        }

        /// <summary>
        /// Initialize the window.
        /// </summary>
        public virtual void init()
        {
        }

        /// <summary>
        /// Destroy the window.
        /// </summary>
        public virtual void destroy()
        {
        }

        /// <summary>
        /// Update the window.
        /// </summary>
        public virtual void update()
        {
        }

        /// <summary>
        /// Gets the window's help item Id.
        /// </summary>
        public string getHelpId()
        {
            return mHelpId;
        }

        /// <summary>
        /// Gets the window's exclusivity type.
        /// <see cref="Exclusivity"/>
        /// </summary>
        /// <returns>The exclusivity type.</returns>
        public virtual Exclusivity getExclusivity()
        {
            return Exclusivity.NonExclusive;
        }
    }
}
