/*
 * Draws full-screen loading screens, the logo splash and fade overlays with Unity's immediate-mode
 * GUI, so its render methods must run during GUI drawing. Both loading screens share
 * renderLoadingBase, which draws the background and a status label. renderLoading adds a random
 * hint chosen earlier by loadHint, and renderLoadingChallenge adds the challenge's name,
 * description and objective. update advances a timer that pulses the "press any key" label once
 * loading has finished.
 */
using UnityEngine;

namespace Planetbase
{
   public class ScreenRenderer
   {
      public ScreenRenderer()
      {
         // A 1x1 black texture is stretched to fill the screen behind the background; Apply
         // uploads the set pixel so that it draws.
         mBlackTexture = new Texture2D(1, 1);
         mBlackTexture.SetPixel(0, 0, Color.black);
         mBlackTexture.Apply();
      }

      public void renderLoading(Texture2D background, bool loaded = false)
      {
         renderLoadingBase(background, loaded);

         // Copied because the next getLabelStyle call reconfigures the same shared style instance
         // that hintStyle then refers to.
         GUIStyle titleStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title));
         GUIStyle hintStyle = GuiStyles.getInstance().getLabelStyle(FontSize.Large, FontStyle.Normal, TextAnchor.MiddleCenter, FontType.Normal);

         // The hint width is 90% of the screen height, centered horizontally.
         float width = Screen.height * 0.9f;
         float height = titleStyle.CalcHeight(new GUIContent(mHint), width);

         float x = (Screen.width - width) * 0.5f;

         GUI.Label(new Rect(x, Screen.height * 0.77f, width, height), mHint, hintStyle);
      }

      public void renderLoadingChallenge(Challenge challenge, bool loaded = false)
      {
         renderLoadingBase(ChallengeManager.getInstance().getLoadingBackground(), loaded);

         float titleY = Screen.height * 0.15f;
         float descriptionY = Screen.height * 0.3f;
         float objectiveY = Screen.height * 0.7f;

         float x = Screen.width * 0.25f;
         // Leaves a quarter of the screen width on each side, so the content spans the middle
         // half.
         float width = Screen.width - x * 2;

         GUIStyle titleStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title));
         GUI.Label(new Rect(x, titleY, width, Screen.height * 0.1f), new GUIContent(challenge.getName()), titleStyle);

         GUIStyle descriptionStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.Large, FontStyle.Normal, TextAnchor.UpperLeft));
         GUI.Label(new Rect(x, descriptionY, width, Screen.height * 0.1f), new GUIContent(challenge.getDescription()), descriptionStyle);

         GUIStyle objectiveTitleStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Title));
         GUIStyle objectiveStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.Large, FontStyle.Normal, TextAnchor.UpperLeft));
         // The objective heading sits 5% of the screen height above the objective text.
         GUI.Label(new Rect(x, objectiveY - Screen.height * 0.05f, width, Screen.height * 0.1f), new GUIContent(StringList.get("challenge_objective")), objectiveTitleStyle);
         GUI.Label(new Rect(x, objectiveY, width, Screen.height * 0.1f), new GUIContent(challenge.getObjectiveDescription()), objectiveStyle);
      }

      private void renderLoadingBase(Texture2D background, bool loaded = false)
      {
         // Background
         float imageAspect = background.width / (float)background.height;
         float imageWidth = Screen.width;
         // Fits the image to the full screen width while keeping its aspect; e.g. a 2048x1024
         // image on 1920x1080 is 960 high at y = 60, with black bands above and below.
         float imageHeight = imageWidth / imageAspect;

         // Center vertically.
         float imageY = (Screen.height - imageHeight) * 0.5f;

         GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mBlackTexture);
         GUI.DrawTexture(new Rect(0, imageY, imageWidth, imageHeight), background);

         GUIStyle labelStyle = new GUIStyle(GuiStyles.getInstance().getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title));
         float width = Screen.height * 0.5f;
         float height = Screen.height * 0.1f;
         float x = (Screen.width - width) * 0.5f;

         string labelText = loaded ? StringList.get("press_any_key") : StringList.get("loading");

         if(loaded)
         {
            // mTime cycles through 0..2, so alpha is 1 at 0, 0 at 1 and back to 1 at 2; e.g. 0.5
            // and 1.5 both give 0.5.
            labelStyle.normal.textColor = new Color(1.0f, 1.0f, 1.0f, Mathf.Abs(1.0f - mTime));
         }

         labelStyle.font = StringList.getFontTitles();

         GUI.Label(new Rect(x, Screen.height * 0.87f, width, height), labelText, labelStyle);
      }

      public void renderLogo(Texture2D logo, float alpha)
      {
         // Scales the logo by its pixel height relative to 1080 and keeps its ratio; a 400-high
         // logo on a 720-high screen is about 267 high.
         float imageHeight = logo.height * Screen.height / 1080.0f;
         float imageWidth = imageHeight * logo.width / logo.height;

         float x = (Screen.width - imageWidth) * 0.5f;
         float y = (Screen.height - imageHeight) * 0.5f;

         GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
         GUI.DrawTexture(new Rect(x, y, imageWidth, imageHeight), logo);
         // Resets the tint to opaque white rather than restoring the previous colour, unlike
         // renderFade.
         GUI.color = Color.white;
      }

      public void renderFade(float alpha)
      {
         Color oldColor = GUI.color;

         // Tints the white texture black with the given alpha: 0 leaves the scene visible and 1
         // blacks it out.
         GUI.color = new Color(0.0f, 0.0f, 0.0f, alpha);

         GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);

         GUI.color = oldColor;
      }

      public void loadHint()
      {
         mHint = StringList.getRandomLoadingHint();
      }

      public void update(float timeStep)
      {
         mTime += timeStep;
         // The wrap keeps mTime in [0, 2) for the pulse in renderLoadingBase.
         mTime = mTime % 2.0f;
      }

      Texture2D mBlackTexture;
      float mTime = 0.0f;

      string mHint = null;
   }
}
