/*
 * Builds and caches the Unity IMGUI styles and the stretched button and bar textures used across
 * the interface, and hands them out through getters that scale font sizes from a 1080-pixel
 * reference height. The constructor pre-stretches every button texture for integer aspect ratios 1
 * to 7, so the getters only pick an array slot by rounded aspect. Each getter changes and returns
 * one shared GUIStyle instance, so settings from one call persist until the next call changes
 * them; callers that need two configurations at once must copy the style. update must run
 * regularly so box and tooltip backgrounds are rescaled when the screen height changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Planetbase
{
   public class GuiStyles : Singleton<GuiStyles>
   {
      public GuiStyles()
      {
         // Initialize background textures.
         ResourceList resources = ResourceList.getInstance();

         // Slot i holds the texture stretched to aspect i+1, so the arrays cover aspects 1 through
         // MaxButtonAspect (7).
         for (int i = 0; i < mButtonTextures.Length; ++i)
         {
            // Text buttons.
            float aspect = i + 1;
            mButtonTextures[i] = Util.stretchToAspect(resources.Ui.Button, aspect);
            mButtonHoverTextures[i] = Util.stretchToAspect(resources.Ui.ButtonHover, aspect);
            mButtonActiveTextures[i] = Util.stretchToAspect(resources.Ui.ButtonActive, aspect);
            mBigButtonTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBig, aspect);
            mBigButtonHoverTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBigHover, aspect);
            mBigButtonActiveTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBigActive, aspect);

            // Image buttons.
            // All images are square, so their aspect ratio needs to be corrected
            // to account for the double width of these buttons.
            mBigTextButtonTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBigText, aspect*0.5f);
            mBigTextButtonHoverTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBigTextHover, aspect*0.5f);
            mBigTextButtonActiveTextures[i] = Util.stretchToAspect(resources.Ui.ButtonBigTextActive, aspect*0.5f);
            mExtraButtonTextures[i] = Util.stretchToAspect(resources.Ui.ButtonExtra, aspect);
            mExtraButtonHoverTextures[i] = Util.stretchToAspect(resources.Ui.ButtonExtraHover, aspect);
            mExtraButtonActiveTextures[i] = Util.stretchToAspect(resources.Ui.ButtonExtraActive, aspect);
         }

         // Only these three horizontal aspects and one vertical aspect are stored;
         // getBarBackgroundTexture maps any requested aspect onto one of these keys.
         mBarBackgroundTextures.Add(4, Util.stretchToAspect(resources.TextureBarBackground, 4));
         mBarBackgroundTextures.Add(16, Util.stretchToAspect(resources.TextureBarBackground, 16));
         mBarBackgroundTextures.Add(18, Util.stretchToAspect(resources.TextureBarBackground, 18));
         mVerticalBarBackgroundTextures.Add(7.5f, Util.stretchToAspectVertical(resources.TextureBarVerticalBackground, 7.5f));

         // Initialize generic styles.
         mLabelStyle = new GUIStyle();
         mLabelStyle.normal.textColor = Color.white;
         mLabelStyle.fontSize = 20;
         mLabelStyle.clipping = TextClipping.Overflow;
         mLabelStyle.wordWrap = true;
         mLabelStyle.font = StringList.getFont();

         mIndicatorStyle = new GUIStyle(GUI.skin.label);
         mIndicatorStyle.fontSize = 20;
         mIndicatorStyle.font = StringList.getFont();

         mBoxStyle = new GUIStyle(GUI.skin.box);
         mBoxStyle.fontSize = 20;
         mBoxStyle.normal.background = resources.Ui.Box;
         mBoxStyle.border = new RectOffset(16, 16, 16, 16);
         mBoxStyle.normal.textColor = Color.white;
         mBoxStyle.padding.top = 16;
         mBoxStyle.font = StringList.getFont();

         mTooltipStyle = new GUIStyle();
         mTooltipStyle.fontSize = 20;
         mTooltipStyle.fontStyle = FontStyle.Bold;
         mTooltipStyle.normal.textColor = Color.white;
         mTooltipStyle.normal.background = resources.Ui.Tooltip;
         mTooltipStyle.contentOffset = new Vector2(0, 0);
         mTooltipStyle.wordWrap = true;
         mTooltipStyle.font = StringList.getFont();

         mButtonStyle = new GUIStyle();
         mButtonStyle.fontSize = 20;
         mButtonStyle.border = new RectOffset(0, 0, 0, 0);
         mButtonStyle.normal.background = resources.Ui.Button;
         mButtonStyle.hover.background = resources.Ui.ButtonHover;
         mButtonStyle.active.background = resources.Ui.ButtonActive;
         mButtonStyle.normal.textColor = Color.white;
         mButtonStyle.hover.textColor = Color.white;
         mButtonStyle.active.textColor = Color.white;
         mButtonStyle.alignment = TextAnchor.MiddleCenter;
         mButtonStyle.font = StringList.getFont();

         mBigButtonStyle = new GUIStyle(mButtonStyle);
         mBigButtonStyle.normal.background = resources.Ui.ButtonBig;
         mBigButtonStyle.hover.background = resources.Ui.ButtonBigHover;
         mBigButtonStyle.active.background = resources.Ui.ButtonBigActive;
         mBigButtonStyle.font = StringList.getFontTitles();
         mBigButtonStyle.alignment = TextAnchor.MiddleCenter;

         mBigTextButtonStyle = new GUIStyle(mButtonStyle);
         mBigTextButtonStyle.normal.background = resources.Ui.ButtonBig;
         mBigTextButtonStyle.hover.background = resources.Ui.ButtonBigHover;
         mBigTextButtonStyle.active.background = resources.Ui.ButtonBigActive;
         mBigTextButtonStyle.font = StringList.getFontTitles();
         mBigTextButtonStyle.alignment = TextAnchor.MiddleCenter;

         mExtraButtonStyle = new GUIStyle(mButtonStyle);
         mExtraButtonStyle.normal.background = resources.Ui.ButtonExtra;
         mExtraButtonStyle.hover.background = resources.Ui.ButtonExtraHover;
         mExtraButtonStyle.active.background = resources.Ui.ButtonExtraActive;
         mExtraButtonStyle.fontStyle = FontStyle.Bold;

         mToggleStyle = new GUIStyle(GUI.skin.toggle);
         mToggleStyle.fontSize = 20;
         mToggleStyle.font = StringList.getFont();

         mTextFieldStyle = new GUIStyle(GUI.skin.textField);
         mTextFieldStyle.fontSize = 20;
         mTextFieldStyle.font = StringList.getFont();

         // These write into the global GUI.skin, so they change the scrollbar look of every
         // control drawn with the default skin, not just styles from this class.
         GUI.skin.verticalScrollbarThumb.normal.background = resources.Ui.Scrollbar;
         GUI.skin.verticalScrollbar.normal.background = resources.Ui.ScrollbarBackground;
         
      }

      /// <summary>
      /// Static readonly fields initialize in declaration order, so UiColorMain must stay above the
      /// selection colour and the hex strings derived from it.
      /// </summary>
      public static readonly Color32 UiColorMain = new Color32(0x44, 0xFF, 0x73, 0xFF);

      /// <summary>
      /// Same green as UiColorMain with alpha 210 out of 255, so selections are slightly
      /// translucent.
      /// </summary>
      public static readonly Color32 UiColorSelection = new Color32(UiColorMain.r, UiColorMain.g, UiColorMain.b, 210);
      public static readonly Color32 UiColorLow = new Color32(0xF2, 0xC9, 0x0C, 0xFF);
      public static readonly Color32 UiColorVeryLow = new Color32(0xE5, 0x6F, 0x19, 0xFF);
      public static readonly Color32 UiColorExtremelyLow = new Color32(0xD8, 0x31, 0x38, 0xFF);

      public static readonly string UiColorMainHex = Util.colorToHex(UiColorMain);
      public static readonly string UiColorLowHex = Util.colorToHex(UiColorLow);
      public static readonly string UiColorVeryLowHex = Util.colorToHex(UiColorVeryLow);

      public Texture2D getBarBackgroundTexture(float aspect)
      {
         // The thresholds split at 5 and 17: aspect 3 gets the 4 texture, 10 gets 16 and 20 gets
         // 18; exactly 5 or exactly 17 also gets 16.
         if(aspect < 5.0f)
         {
            return mBarBackgroundTextures[4];
         }
         else if (aspect > 17.0f)
         {
            return mBarBackgroundTextures[18];
         }

         return mBarBackgroundTextures[16];
      }

      public Texture2D getVerticalBarBackgroundTexture(float aspect)
      {
         // Returns the single 7.5 texture whatever aspect is requested.
         return mVerticalBarBackgroundTextures[7.5f];
      }

      public GUIStyle getLabelStyle(FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal, TextAnchor alignment = TextAnchor.UpperLeft, FontType fontType = FontType.Normal)
      {
         // The FontSize value is cast to a size at the 1080 reference height and scaled to the
         // current screen; e.g. 20 at a 720-high screen becomes 13.
         mLabelStyle.fontSize = scaleDimension((int)size);
         mLabelStyle.font = (fontType == FontType.Normal) ? StringList.getFont() : StringList.getFontTitles();
         mLabelStyle.fontStyle = fontStyle;
         mLabelStyle.alignment = alignment;

         // The same instance is returned on every call, so a caller that keeps it sees later
         // callers' changes; ScreenRenderer copies it with new GUIStyle for that reason.
         return mLabelStyle;
      }

      public GUIStyle getButtonStyle(FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal, float aspect = 1)
      {
         // Rounds the requested aspect to the nearest pre-stretched slot and clamps it: aspect 2.6
         // picks slot 2 (stretched to 3), aspect 10 is clamped to slot 6 (stretched to 7), and
         // anything below about 1.5 picks slot 0.
         int textureIndex = Mathf.Clamp(Mathf.RoundToInt(aspect - 1), 0, mButtonTextures.Length - 1);
         mButtonStyle.fontSize = scaleDimension((int)size);
         mButtonStyle.fontStyle = fontStyle;
         mButtonStyle.normal.background = mButtonTextures[textureIndex];
         mButtonStyle.hover.background = mButtonHoverTextures[textureIndex];
         mButtonStyle.active.background = mButtonActiveTextures[textureIndex];

         return mButtonStyle;
      }

      public Texture2D getButtonActiveTexture(float aspect)
      {
         // Uses the same slot selection as getButtonStyle, so the returned texture matches what
         // that style draws as active for the same aspect.
         int textureIndex = Mathf.Clamp(Mathf.RoundToInt(aspect - 1), 0, mButtonTextures.Length - 1);
         return mButtonActiveTextures[textureIndex];
      }

      public GUIStyle getBigButtonStyle(FontSize size = FontSize.Normal, float aspect = 1)
      {
         // The clamp uses mButtonTextures' length, which equals the big button arrays' length
         // because all are sized MaxButtonAspect.
         int textureIndex = Mathf.Clamp(Mathf.RoundToInt(aspect - 1), 0, mButtonTextures.Length - 1);
         // Same scale as scaleDimension, but with a float division before truncation; both give 13
         // for size 20 at height 720.
         mBigButtonStyle.fontSize = (int)((int)size * Screen.height / 1080.0f);
         mBigButtonStyle.normal.background = mBigButtonTextures[textureIndex];
         mBigButtonStyle.hover.background = mBigButtonHoverTextures[textureIndex];
         mBigButtonStyle.active.background = mBigButtonActiveTextures[textureIndex];

         return mBigButtonStyle;
      }

      public GUIStyle getBigTextButtonStyle(FontSize size = FontSize.Normal, float aspect = 1)
      {
         int textureIndex = Mathf.Clamp(Mathf.RoundToInt(aspect - 1), 0, mButtonTextures.Length - 1);
         mBigTextButtonStyle.fontSize = (int)((int)size * Screen.height / 1080.0f);
         // Bold is forced on every call, so this getter cannot return a non-bold big text button.
         mBigTextButtonStyle.fontStyle = FontStyle.Bold;
         mBigTextButtonStyle.normal.background = mBigTextButtonTextures[textureIndex];
         mBigTextButtonStyle.hover.background = mBigTextButtonHoverTextures[textureIndex];
         mBigTextButtonStyle.active.background = mBigTextButtonActiveTextures[textureIndex];

         return mBigTextButtonStyle;
      }

      public GUIStyle getExtraButtonStyle(FontSize size = FontSize.Normal, float aspect = 1)
      {
         int textureIndex = Mathf.Clamp(Mathf.RoundToInt(aspect - 1), 0, mExtraButtonTextures.Length - 1);
         mExtraButtonStyle.fontSize = scaleDimension((int)size);
         mExtraButtonStyle.normal.background = mExtraButtonTextures[textureIndex];
         mExtraButtonStyle.hover.background = mExtraButtonHoverTextures[textureIndex];
         mExtraButtonStyle.active.background = mExtraButtonActiveTextures[textureIndex];

         return mExtraButtonStyle;
      }

      public GUIStyle getBoxStyle(FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal, FontType fontType = FontType.Normal)
      {
         mBoxStyle.fontSize = scaleDimension((int)size);
         mBoxStyle.fontStyle = fontStyle;
         mBoxStyle.font = (fontType == FontType.Normal) ? StringList.getFont() : StringList.getFontTitles();

         return mBoxStyle;
      }

      public GUIStyle getTooltipStyle()
      {
         // The tooltip font is fixed at 20 reference pixels, scaled to the current height,
         // regardless of any FontSize.
         mTooltipStyle.fontSize = (int)(20 * Screen.height / 1080.0f);

         return mTooltipStyle;
      }

      public GUIStyle getToggleStyle(FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal)
      {
         mToggleStyle.fontSize = (int)((int)size * Screen.height / 1080.0f);
         mToggleStyle.fontStyle = fontStyle;

         return mToggleStyle;
      }

      public GUIStyle getTextFieldStyle(FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal)
      {
         mTextFieldStyle.fontSize = (int)((int)size * Screen.height / 1080.0f);
         mTextFieldStyle.fontStyle = fontStyle;

         return mTextFieldStyle;
      }

      public GUIStyle getScrollbarStyle()
      {
         return mScrollbarStyle;
      }

      public static int getIconSize()
      {
         // Integer arithmetic truncates: IconSize 64 at height 720 gives 46080 / 1080 = 42.
         return IconSize * Screen.height / 1080;
      }
      public static int getIconSizeMedium()
      {
         return IconSizeMedium * Screen.height / 1080;
      }
      public static int getIconSizeSmall()
      {
         return IconSizeSmall * Screen.height / 1080;
      }
      public static int getIconMargin()
      {
         return IconMargin * Screen.height / 1080;
      }

      public void update()
      {
         // Update for screen size changes.
         if (mLastHeight != Screen.height)
         {
            mLastHeight = Screen.height;

            ResourceList resources = ResourceList.getInstance();

            // Tooltips and boxes.
            Texture2D texture = resources.Ui.Box;
            // The box texture is treated as square, so its height is used for both rescaled
            // dimensions; at height 720 a 64-pixel texture becomes 42 by 42.
            int size = scaleDimension(texture.height); // Always square.
            // The border and padding scale with the texture so the unstretched border edges keep
            // matching the rescaled image.
            int borderSize = scaleDimension(16);
            mBoxStyle.normal.background = Util.createRescaled(resources.Ui.Box, size, size);
            mBoxStyle.border = new RectOffset(borderSize, borderSize, borderSize, borderSize);
            mBoxStyle.padding.top = scaleDimension(16);

            texture = resources.Ui.Tooltip;
            size = scaleDimension(texture.height);
            borderSize = scaleDimension(16);
            // Tooltip padding is scaled from TooltipPadding (12), giving 8 at height 720.
            int padding = scaleDimension(TooltipPadding);
            mTooltipStyle.normal.background = Util.createRescaled(resources.Ui.Tooltip, size, size);
            mTooltipStyle.border = new RectOffset(borderSize, borderSize, borderSize, borderSize);
            mTooltipStyle.padding = new RectOffset(padding, padding, padding, padding);
         }
      }
      public int scaleDimension(int dimension)
      {
         // Multiplies before dividing so integer truncation happens once; at height 1440, 20
         // becomes 26 and 16 becomes 21.
         return dimension * Screen.height / ReferenceHeight;
      }

      public const float MarginRatio = 0.25f;

      public const int IconSize = 64;
      public const int IconSizeMedium = 48;
      public const int IconSizeSmall = 32;
      public const int IconMargin = 16;

      public const float BarSmallAspect = 4.0f;
      public const float BarMediumAspect = 16.0f;
      public const float BarLargeAspect = 18.0f;
      public const float BarVerticalAspect = 7.5f;

      private const int TooltipBorder = 16;
      private const int TooltipPadding = 12;
      private const int BoxBorder = 16;
      private const int BoxPadding = 16;
      private const int ReferenceHeight = 1080;

      // Labels.
      GUIStyle mIndicatorStyle = null;
      GUIStyle mLabelStyle = null;
      GUIStyle mBoxStyle = null;
      int mLastHeight = 0;

      // Buttons.
      GUIStyle mTooltipStyle = null;
      GUIStyle mButtonStyle = null;
      GUIStyle mBigButtonStyle = null;
      GUIStyle mBigTextButtonStyle = null;
      GUIStyle mExtraButtonStyle = null;
      /// <summary>
      /// Number of pre-stretched aspect slots in each button texture array; it also bounds the
      /// index clamp in the getters.
      /// </summary>
      const int MaxButtonAspect = 7;
      /// <summary>
      /// Keyed by aspect; the getters only look up the exact keys added in the constructor, and any
      /// other key would throw KeyNotFoundException.
      /// </summary>
      Dictionary<float, Texture2D> mBarBackgroundTextures = new Dictionary<float, Texture2D>();
      Dictionary<float, Texture2D> mVerticalBarBackgroundTextures = new Dictionary<float, Texture2D>();
      Texture2D[] mButtonTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mButtonHoverTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mButtonActiveTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigButtonTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigButtonHoverTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigButtonActiveTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigTextButtonTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigTextButtonHoverTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mBigTextButtonActiveTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mExtraButtonTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mExtraButtonHoverTextures = new Texture2D[MaxButtonAspect];
      Texture2D[] mExtraButtonActiveTextures = new Texture2D[MaxButtonAspect];

      // Toggles.
      GUIStyle mToggleStyle;

      // Text fields.
      GUIStyle mTextFieldStyle;

      // Scrollbars.
      GUIStyle mScrollbarStyle;
   }
}
