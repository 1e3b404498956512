using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Gui item that adds vertical spacing between rows.
    /// </summary>
    public class GuiWindowSpacing : GuiWindowItem
    {
        /// <summary>
        /// The scale argument is ignored; the height is always 2% of screen height.
        /// </summary>
        public GuiWindowSpacing(float scale = 1)
        {
            mHeight =  Screen.height * 0.02f;
        }
    }
}
