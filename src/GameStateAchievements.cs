/*
 * Shows the achievement screen: every achievement in the list is drawn as an icon with a name and
 * description, three per row, fading in over about one second after the state opens. The
 * constructor loads an unlocked and a locked texture for each achievement, keyed by class name,
 * and renderAchievement picks one of them from the completion state reported by the server
 * interface manager. update counts mOffset down from 1 to 0, and renderAchievement turns it into
 * the drawing alpha. The back button returns to the title state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class GameStateAchievements : GameState
    {
        private GuiRenderer mGuiRenderer = new GuiRenderer();
        /// <summary>
        /// Keys are the achievement class name for the unlocked texture, and the class name plus
        /// "Locked" for the locked one.
        /// </summary>
        private Dictionary<string, Texture2D> mTextures;
        /// <summary>
        /// Fade amount: 1 at start, reduced by elapsed seconds in update down to 0; drawing uses
        /// alpha 1 - mOffset.
        /// </summary>
        private float mOffset;
        private GUIStyle mStyle;

        public GameStateAchievements()
        {
            mTextures = new Dictionary<string, Texture2D>();

            List<Achievement> achievements = TypeList<Achievement, AchievementList>.get();
            for (int achievementIndex = 0; achievementIndex < achievements.Count; ++achievementIndex)
            {
                string achievementClassName = achievements[achievementIndex].GetType().Name;

                // PNG file that represents this achievement.
                string textureName = "Textures/Achievements/" + Util.camelCaseToLowercase(achievementClassName);
                Texture2D texture = Resources.Load<Texture2D>(textureName);

                // Another PNG file for locked state.
                Texture2D lockedTexture = Resources.Load<Texture2D>(textureName + "_locked");

                Debug.Log(textureName);
                // Dictionary.Add throws on a duplicate key, so two achievements sharing a class
                // name would fail here.
                mTextures.Add(achievementClassName, texture);
                mTextures.Add(achievementClassName + "Locked", lockedTexture);
            }

            mOffset = 1.0f;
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
            float screenRatio = (float)(Screen.width) / (float)(Screen.height);
            // Sizes scale from a 1080-pixel-tall, 16:9 reference. At 1920x1080 a column is 64 high
            // and 512 wide; on a wider screen the width grows with the ratio.
            float columnHeight = 64.0f * Screen.height / 1080.0f;
            float columnWidth = columnHeight * 8.0f * screenRatio / (1920.0f / 1080.0f);

            // Adjust positioning of columns so that they fit nicely within available screen height & width.
            float spacingX = Screen.width * 0.075f;
            float spacingY = Screen.height * 0.1f;

            float offsetX = columnWidth * 1.1f;
            float offsetY = columnHeight * 1.2f;

            int count = 0;
            List<Achievement> achievements = TypeList<Achievement, AchievementList>.get();
            for (int achievementIndex = 0; achievementIndex < achievements.Count; ++achievementIndex)
            {
                // Layout starts at 7.5% of the width and 10% of the height; each column step is
                // 110% of the column width and each row step 120% of its height.
                Rect rectColumn = new Rect(spacingX, spacingY, columnWidth, columnHeight);

                renderAchievement(rectColumn, achievements[achievementIndex]);

                // Cascade the layout by placing 3 achievements per row
                if ((count + 1) % 3 == 0)
                {
                    spacingY = spacingY + offsetY;
                    spacingX = spacingX - (offsetX * 2);
                }
                else
                {
                    spacingX = spacingX + offsetX;
                }

                count++;
            }

            if (mGuiRenderer.renderBackButton())
            {
                GameManager.getInstance().setGameStateTitle();
            }
        }

        private void renderAchievement(Rect rect, Achievement achievement)
        {
            GUIStyle styleFont = new GUIStyle(Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Normal, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Title));
            GUIStyle styleDescriptionFont = new GUIStyle(Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.VerySmall, FontStyle.Normal, TextAnchor.UpperLeft, FontType.Normal));

            string achievemnentClassName = achievement.GetType().Name;
            string achievementClassNameLowercase = Util.camelCaseToLowercase(achievemnentClassName);

            // Draw the background box
            Rect r = rect;
            // The background box extends 0.2% of the screen height past every side of the cell and
            // is drawn as half-transparent black.
            float overhang = Screen.height * 0.002f;
            r.x -= overhang;
            r.width += overhang * 2;
            r.y -= overhang;
            r.height += overhang * 2;
            Color oldColor = GUI.color;
            GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            GUI.DrawTexture(r, Texture2D.whiteTexture);
            // Everything drawn after this uses the fade alpha, until the locked branch changes the
            // colour.
            GUI.color = new Color(1, 1, 1, 1 - mOffset);

            // Draw the icon
            // This icon is square height & width, with the text offset by its size.
            Rect rectIcon = rect;
            // The icon is square: its width is set to the cell height, and it sits at the left
            // edge of the cell.
            rectIcon.width = rect.height;

            if (Singleton<ServerInterfaceManager>.getInstance().isAchievementCompleted(achievement))
            {
                GUI.DrawTexture(rectIcon, mTextures[achievemnentClassName]);
            }
            else
            {
                GUI.DrawTexture(rectIcon, mTextures[achievemnentClassName + "Locked"]);
                // For locked achievements the text is drawn grey at full opacity, replacing the
                // fade colour.
                GUI.color = new Color(0.6f, 0.6f, 0.6f, 1f);
            }

            // Draw achievement text
            Rect rectNudge = rect;

            // Nudge the text right past the icon + a little padding
            rectNudge.x += rect.height * 1.1f;
            // Text starts 1.1 cell heights in from the left, which clears the square icon plus a
            // 10% gap.
            rectNudge.width -= rect.height * 1.1f;
            rectNudge.y += rectNudge.height * 0.05f;

            // Draw achievement name
            GUI.Label(rectNudge, StringList.get(achievementClassNameLowercase), styleFont);

            // The description sits 30% of the cell height below the name.
            rectNudge.y += rectNudge.height * 0.3f;

            // Draw second line with achievement description
            GUI.Label(rectNudge, StringList.get(achievementClassNameLowercase + "_description"), styleDescriptionFont);

            // Restores the colour saved before drawing so later GUI calls are unaffected.
            GUI.color = oldColor;
        }

        public override void update(float timeStep)
        {
            base.update(timeStep);
            if (mOffset > 0.0f)
            {
                mOffset -= timeStep;
                if (mOffset < 0.0f)
                {
                    mOffset = 0.0f;
                }
            }
        }
    }
}
