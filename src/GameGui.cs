/*
 * Keeps the single window shown over the game and a bitmask of visible mini panels. setWindow is
 * the one path that swaps windows: it destroys the outgoing window, gives the incoming one the
 * default cancel callback when it has none, and calls its init. The toggle methods, render and
 * update all work through the field it sets. The mini panel mask starts with only the general
 * panel set, and cyclePanels moves it between single-panel states.
 */
using UnityEngine;

namespace Planetbase
{
    public class GameGui
    {
        public const int FlagMiniPanelGeneral = (1 << 0);
        public const int FlagMiniPanelResources = (1 << 1);

        private GuiWindow mWindow;
        /// <summary>
        /// Bitmask of the FlagMiniPanel values; it starts with only the general panel visible.
        /// </summary>
        private int mVisibleMiniPanels = FlagMiniPanelGeneral;
        /// <summary>
        /// Given to any window that arrives without a cancel callback of its own.
        /// </summary>
        private GuiDefinitions.Callback mOnCancelCallback;

        public GameGui(GuiDefinitions.Callback onCancelCallback)
        {
            this.mOnCancelCallback = onCancelCallback;
        }

        public void render(GuiRenderer guiRenderer, GuiDefinitions.Callback onHelpCallback)
        {
            if (mWindow != null)
            {
                guiRenderer.renderWindow(mWindow, onHelpCallback);
            }
        }

        public void update(int frameIndex)
        {
            // The window only updates when frameIndex is 0, so calls with any other index skip its
            // update.
            if (mWindow != null && frameIndex == 0)
            {
                mWindow.update();
            }
        }

        public void setWindow(GuiWindow window)
        {
            // A tutorial message can only be closed by passing null; any other window passed here
            // is ignored while one is shown.
            if (window == null || !(mWindow is GuiTutorialMessage))
            {
                if (mWindow != null)
                {
                    mWindow.destroy();
                    mWindow = null;
                }

                if (window != null)
                {
                    mWindow = window;

                    // A callback the window already has is kept; only a missing one is replaced
                    // with the default.
                    if (window.getOnCancelCallback() == null)
                    {
                        window.setOnCancelCallback(mOnCancelCallback);
                    }

                    window.init();
                }
            }
        }

        public GuiWindow getWindow()
        {
            return mWindow;
        }

        public bool isWindowVisible()
        {
            return (mWindow != null);
        }

        public void toggleWindow<T>(object parameter = null) where T : GuiWindow, new()
        {
            // An open window of type T or a subclass counts as open, so toggling closes it;
            // otherwise a fresh T replaces whatever is shown, subject to setWindow's tutorial
            // rule.
            if (mWindow is T)
            {
                setWindow(null);
            }
            else
            {
                setWindow(new T());
            }
        }

        public void toggleWindow(GuiWindow window)
        {
            // Compares exact runtime types, so a different instance of the same class closes the
            // open window instead of replacing it.
            if (mWindow != null && window.GetType() == mWindow.GetType())
            {
                setWindow(null);
            }
            else
            {
                setWindow(window);
            }
        }

        public bool isMiniPanelVisible(int flag)
        {
            return ((mVisibleMiniPanels & flag) != 0);
        }

        public void cyclePanels()
        {
            // General alone switches to resources alone; any other mask, including resources
            // alone, goes back to general alone.
            if (isMiniPanelVisible(FlagMiniPanelGeneral) && !isMiniPanelVisible(FlagMiniPanelResources))
            {
                mVisibleMiniPanels = FlagMiniPanelResources;
            }
            else
            {
                mVisibleMiniPanels = FlagMiniPanelGeneral;
            }
        }
    }
}
