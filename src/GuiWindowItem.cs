using System.Collections.Generic;

namespace Planetbase
{
    /// <summary>
    /// Base gui element class. Implements a single row of elements for a window, which may hold child rows.
    /// </summary>
    public class GuiWindowItem
    {
        protected List<GuiWindowItem> mChildren = new List<GuiWindowItem>();

        /// <summary>
        /// Default row height; subclasses replace it in their constructors.
        /// </summary>
        protected float mHeight = GuiStyles.getIconSizeSmall();

        private bool mEnabled = true;
        private bool mVisible = true;

        public GuiWindowItem()
        {
        }

        /// <summary>
        /// Gets the height of the row element in pixels.
        /// </summary>
        public float getHeight()
        {
            return mHeight;
        }

        /// <summary>
        /// Calculates the total height of the row element in pixels by summing the row's height with the heights of all the children. Child rows could also have children.
        /// </summary>
        /// <returns>The total height of the row.</returns>
        public virtual float calculateTotalHeight()
        {
            // Each row adds a quarter of its height as a bottom margin, e.g. a 20 px row counts as
            // 25 px before children are added.
            float height = mHeight + mHeight * 0.25f; // bottom margin
            foreach (GuiWindowItem item in mChildren)
            {
                height += item.calculateTotalHeight();
            }
            return height;
        }

        /// <summary>
        /// Removes all child elements from the row element.
        /// </summary>
        public void clear()
        {
            mChildren.Clear();
        }

        /// <summary>
        /// Adds child element to row element.
        /// </summary>
        /// <param name="item">The child element to add to the current element.</param>
        public void addChild(GuiWindowItem item)
        {
            mChildren.Add(item);
        }

        /// <summary>
        /// Removes the last child element, if any.
        /// </summary>
        public void removeLastChild()
        {
            if (mChildren.Count > 0)
            {
                mChildren.RemoveAt(mChildren.Count - 1);
            }
        }

        /// <summary>
        /// Gets the children of the row element.
        /// </summary>
        /// <returns>List of children elements.</returns>
        public List<GuiWindowItem> getChildren()
        {
            return mChildren;
        }

        /// <summary>
        /// Gets the last child added to the element.
        /// </summary>
        public GuiWindowItem getLastChild()
        {
            // Throws if there are no children.
            return mChildren[mChildren.Count - 1];
        }

        /// <summary>
        /// Sets the height of the row element in pixels.
        /// </summary>
        /// <param name="height">The row element's height in pixels</param>
        public void setHeight(float height)
        {
            mHeight = height;
        }

        /// <summary>
        /// Sets the row element as enabled or disabled.
        /// </summary>
        /// <param name="enabled">Flag for whether element is enabled.</param>
        public void setEnabled(bool enabled)
        {
            mEnabled = enabled;
        }

        /// <summary>
        /// Checks whether the row element is enabled.
        /// </summary>
        /// <returns>Enabled status flag.</returns>
        public bool isEnabled()
        {
            return mEnabled;
        }

        /// <summary>
        /// Sets the visibility status of the row element.
        /// </summary>
        /// <param name="visible">Visibility status flag of the row element.</param>
        public void setVisible(bool visible)
        {
            mVisible = visible;
        }

        /// <summary>
        /// Checks whether the current row element is visible.
        /// </summary>
        /// <returns>The visibility status flag of the row element.</returns>
        public bool isVisible()
        {
            return mVisible;
        }
    }
}
