/*
 * Shows the credits as one text block that scrolls upward on the right side of the screen. Once
 * the block has passed the top, it restarts from below the bottom; the back button returns to the
 * title state.
 */
using UnityEngine;

namespace Planetbase
{
    public class GameStateCredits : GameState
    {
        private GuiRenderer mGuiRenderer = new GuiRenderer();
        private string mCreditsString;
        private float mOffset;
        private float mHeight;

        public GameStateCredits()
        {
            mCreditsString = StringList.get("credits_content");

            // Doubles every line break and turns "(h)" ... "(/h)" markers into rich text size tags
            // scaled by GuiStyles.
            mCreditsString = mCreditsString.Replace("\n", "\n\n");
            mCreditsString = mCreditsString.Replace("(h)", "<size=" + Singleton<GuiStyles>.getInstance().scaleDimension(26) + ">");
            mCreditsString = mCreditsString.Replace("(/h)", "</size>");
        }

        public override bool isTitleState()
        {
            return true;
        }

        public override void destroy()
        {
            base.destroy();
        }

        public override void onGui()
        {
            float width = Screen.width * 0.3f;

            GUIStyle titleBodyFont = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);
            // A height of 0 means the text has not been measured yet. The first pass measures it
            // at 30% of the screen width and starts the text one screen height below the top.
            if (mHeight == 0.0f)
            {
                mHeight = titleBodyFont.CalcHeight(new GUIContent(mCreditsString), width);
                mOffset = -Screen.height;
            }

            GUI.Label(new Rect(Screen.width * 0.75f - width * 0.5f, -mOffset, width, mHeight), mCreditsString, titleBodyFont);

            if (mGuiRenderer.renderBackButton())
            {
                GameManager.getInstance().setGameStateTitle();
            }
        }

        public override void update(float timeStep)
        {
            base.update(timeStep);

            // Use smoothed delta time so that scrolling is smooth
            timeStep = Time.smoothDeltaTime;

            // Adjust text position.
            mOffset += timeStep * Screen.height * 0.05f;
            // The text scrolls 5% of the screen height per second. Once the offset passes the text
            // height the block has left the top, so it wraps back below the screen.
            if (mOffset > mHeight)
            {
                mOffset = -Screen.height;
            }
        }
    }
}
