/*
 * Builds and runs the title-screen settings menu for resolution, quality, anti-aliasing, sound and
 * music volume, and language, filling each Setting from the screen's supported modes, localized
 * strings and the saved Profile. Each GUI pass draws every setting as a row with a name, a minus
 * button, the current value and a plus button. A value change is pushed at once through
 * onSettingChanged to the engine, camera, audio player or Profile. Resolution is applied only when
 * leaving through the Controls or Back button, which then saves the Profile and switches game
 * state. The menu slides in from the right as update shrinks mRightOffset toward zero.
 */
using UnityEngine;
using System.Collections.Generic;
using Resolution = UnityEngine.Resolution;

namespace Planetbase
{
	public class GameStateSettings : GameState
	{
		public GameStateSettings()
		{
			// Start a quarter of the screen width off to the right (480 px on a 1920-wide screen);
			// TitleScene.updateOffset shrinks it to zero in update, which slides the menu in.
			mRightOffset = Screen.width * 0.25f;

			initSettings();
		}

		/// <summary>
		/// Creates every Setting object anew. It runs from the constructor and again after a
		/// language change, so the names and labels pick up the new strings.
		/// </summary>
		private void initSettings()
		{
			Profile profile = Profile.getInstance();

			mResolutionSetting = new Setting(StringList.get("resolution"));
			mQualitySetting = new Setting(StringList.get("quality"));
			mAntiAliasingSetting = new Setting(StringList.get("anti_aliasing"));

			Resolution[] availableResolutions = Screen.resolutions;

			for(int i = 0; i < availableResolutions.Length; ++i)
			{
				Resolution resolution = availableResolutions[i];

				// Only modes that pass isValidResolution are offered, so portrait modes and modes
				// smaller than 640x480 never show up.
				if(isValidResolution(resolution.width, resolution.height))
				{
					mResolutionSetting.addValue(resolution.width + "x" + resolution.height);
				}
			}

			// If the filter removed every mode, the desktop resolution is added so the setting
			// always has at least one value to select.
			if(mResolutionSetting.getValues().Count == 0)
			{
				// Read from OS, instead of Screen, since it doesn't seem to be updated
				// immediately after trying to change it.
				mResolutionSetting.addValue(Screen.currentResolution.width + "x" + Screen.currentResolution.height);
			}

			// Selects the entry that matches the current window size.
			mResolutionSetting.setStringValue(Screen.width + "x" + Screen.height);

			mLanguageSetting = new Setting(StringList.get("language"));

			List<string> availableLanguages = StringList.getAllLanguageCodes();

			for(int i = 0; i < availableLanguages.Count; i++)
			{
				mLanguageSetting.addValue(availableLanguages[i], StringList.get("language_name"));
			}

			mLanguageSetting.setStringValue(Profile.getInstance().getLanguage());

			// The index of each quality entry matches its engine quality level, so setValue with
			// GetQualityLevel selects the active one and onSettingChanged can pass the index
			// straight to SetQualityLevel.
			mQualitySetting.addValue(StringList.get("quality_0"));
			mQualitySetting.addValue(StringList.get("quality_1"));
			mQualitySetting.addValue(StringList.get("quality_2"));
			mQualitySetting.addValue(StringList.get("quality_3"));
			mQualitySetting.setValue(QualitySettings.GetQualityLevel());

			// Off is added at index 0 and On at index 1, which is why onSettingChanged treats
			// value 1 as enabled.
			mAntiAliasingSetting.addValue(StringList.get("anti_aliasing_off"));
			mAntiAliasingSetting.addValue(StringList.get("anti_aliasing_on"));
			mAntiAliasingSetting.setValue(profile.getAaSetting());

			mMusicVolumeSetting = new Setting(StringList.get("music_volume"));
			mSfxVolumeSetting = new Setting(StringList.get("sfx_volume"));

			// Eleven steps, 0 to 10. The index is the stored value, and onSettingChanged scales it
			// by 0.1 to a 0.0–1.0 volume.
			for(int i = 0; i <= 10; i += 1)
			{
				mSfxVolumeSetting.addValue(i.ToString());
				mMusicVolumeSetting.addValue(i.ToString());
			}
			mSfxVolumeSetting.setValue(profile.getSfxVolumeSetting());
			mMusicVolumeSetting.setValue(profile.getMusicVolumeSetting());

			// The lists are cleared first because initSettings can run again; without this, a
			// language change would leave the old Setting objects in the lists beside the new
			// ones.
			mVideoSettings.Clear();
			mVideoSettings.Add(mResolutionSetting);
			mVideoSettings.Add(mQualitySetting);
			mVideoSettings.Add(mAntiAliasingSetting);

			mAudioSettings.Clear();
			mAudioSettings.Add(mSfxVolumeSetting);
			mAudioSettings.Add(mMusicVolumeSetting);
		}

		public override bool isTitleState()
		{
			return true;
		}
		
		public override void destroy()
		{
			base.destroy();
			
			mGuiRenderer.destroy();
		}

		/// <summary>
		/// The layout is anchored at the scene's SettingsLocation marker shifted right by
		/// mRightOffset; location.x is the right edge of the value column and x is its left edge.
		/// Row height equals the huge menu button height. The gap between rows is 1.2 times that,
		/// and the gap between groups is 0.4 times the row gap. For example, a height of 50 gives
		/// rows 60 apart and 24 extra between groups.
		/// </summary>
		public override void onGui()
		{
			// Hide menu while the space key is held.
			if(Input.GetKey(KeyCode.Space))
			{
				return;
			}

			Vector2 location = TitleScene.getInstance().getSettingsLocation();

			float width = Screen.height * 0.325f;
			float height = GuiRenderer.getMenuButtonSize(FontSize.Huge).y;
			float padding = height * 1.2f;
			float paddingSmall = padding * 0.4f;

			location.x += mRightOffset;
			float x = location.x - width;
			
			TitleTextures titleTextures = ResourceList.getInstance().Title;
			Texture2D rightTexture = titleTextures.BackgroundSettingsRight;
			// Scales the texture as if authored for a 1080-pixel-tall screen and keeps its aspect
			// ratio; a 540-pixel texture on a 720-pixel screen is drawn 360 high.
			float rightHeight = Screen.height * rightTexture.height / 1080f;
			float rightWidth = rightHeight * rightTexture.width / rightTexture.height;
			GUI.DrawTexture(new Rect(Screen.width - rightWidth + mRightOffset, Screen.height - rightHeight, rightWidth, rightHeight), rightTexture);

			string settingsTitle = StringList.get("settings");
			GUIStyle labelStyle = mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title);
			GUI.Label(new Rect(x, location.y, width, height), settingsTitle, labelStyle);
			
			location.y += padding;
			
			labelStyle = mGuiRenderer.getLabelStyle(FontSize.VeryLarge, FontStyle.Normal, TextAnchor.MiddleCenter, FontType.Title);

			location.y += padding * 0.6f;
			for(int i = 0; i < mVideoSettings.Count; ++i)
			{
				Setting setting = mVideoSettings[i];
				renderSetting(setting, location.x, location.y, height, width);
					
				location.y += padding;
			}
			location.y += paddingSmall;
			
			for(int i = 0; i < mAudioSettings.Count; ++i)
			{
				Setting setting = mAudioSettings[i];
				renderSetting(setting, location.x, location.y, height, width);
				
				location.y += padding;
			}
			location.y += paddingSmall;

			renderSetting(mLanguageSetting, location.x, location.y, height, width);
			location.y += padding;

			location.y += paddingSmall;

			Vector2 buttonSize = GuiRenderer.getMenuButtonSize(FontSize.VeryLarge);
			Rect buttonRect = new Rect(location.x - width * 0.5f - buttonSize.x * 0.5f, location.y, buttonSize.x, buttonSize.y);
			if(mGuiRenderer.renderTitleButton(buttonRect, StringList.get("controls"), FontSize.VeryLarge))
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);

				// The resolution is stored in the Profile before save so that the saved profile
				// includes it.
				updateResolution();
				Profile.getInstance().save();
				GameManager.getInstance().setGameStateControls();
			}

			location.y += padding + paddingSmall * 0.5f;
			if(mGuiRenderer.renderBackButton(new Vector2(location.x - width * 0.5f, location.y)))
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);

				updateResolution();
				Profile.getInstance().save();
				GameManager.getInstance().setGameStateTitle();
			}
		}

		/// <summary>
		/// Parses the "WxH" string built in initSettings back into integers; "1280x720" gives 1280
		/// and 720. It does nothing in the editor. trySetResolution is called only when the chosen
		/// size differs from the OS resolution, and the Profile is updated only if trySetResolution
		/// accepts the size.
		/// </summary>
		private void updateResolution()
		{
			if(!Application.isEditor)
			{
				string[] resolutionSplit = mResolutionSetting.getStringValue().Split('x');
				int width = int.Parse(resolutionSplit[0]), height = int.Parse(resolutionSplit[1]);
				
				if(width != Screen.currentResolution.width || height != Screen.currentResolution.height)
				{
					if(trySetResolution(width, height))
					{
						Debug.Log("Setting resolution: " + width + "x" + height);
						Profile profile = Profile.getInstance();
						profile.setResolutionWidth(width);
						profile.setResolutionHeight(height);
					}
				}
			}
		}

		/// <summary>
		/// Lays out one row leftward from x. The value column spans from x - width to x. The square
		/// minus and plus buttons, each height wide, sit at its two ends, and the value label is
		/// centred over the whole column between them. The name is right-aligned so it ends an icon
		/// margin to the left of the column.
		/// </summary>
		private void renderSetting(Setting setting, float x, float y, float height, float width)
		{
			GUIStyle setttingStyle = mGuiRenderer.getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleLeft, FontType.Title);
			setttingStyle.alignment = TextAnchor.MiddleRight;
			GUIContent settingName = new GUIContent(setting.getName());
			float nameWidth = setttingStyle.CalcSize(settingName).x;
			GUI.Label(new Rect(x - nameWidth - GuiStyles.getIconMargin() - width, y, nameWidth, height), settingName, setttingStyle);

			if(mGuiRenderer.renderBigButton(new Rect(x - width, y, height, height), "-", FontSize.Huge))
			{
				// onSettingChanged runs only when decreaseValue returns true; the same applies to
				// increaseValue below.
				if(setting.decreaseValue())
				{
					onSettingChanged(setting);
				}
			}

			setttingStyle.alignment = TextAnchor.MiddleCenter;

			GUI.Label(new Rect(x - width, y, width, height), setting.getVisibleValue(), setttingStyle);
			
			if(mGuiRenderer.renderBigButton(new Rect(x - height, y, height, height), "+", FontSize.Huge))
			{
				if(setting.increaseValue())
				{
					onSettingChanged(setting);
				}
			}
		}

		/// <summary>
		/// Resolution has no branch here because it is applied only when leaving the screen in
		/// updateResolution.
		/// </summary>
		private void onSettingChanged(Setting setting)
		{
			if(setting == mQualitySetting)
			{
				int quality = setting.getValue();
				QualitySettings.SetQualityLevel(quality);
				// After the quality level changes, the camera is notified and then set back to its
				// title-scene state, the global quality setup is re-run, and the level is saved to
				// the Profile.
				CameraManager.getInstance().onQualityChanged();
				CameraManager.getInstance().onTitleScene();
				GameManager.initQualitySettings();
				Profile.getInstance().setQualitySetting(quality);
			}
			else if(setting == mAntiAliasingSetting)
			{
				Profile.getInstance().setAaSetting(mAntiAliasingSetting.getValue());
				CameraManager.getInstance().setAntiAliasingEnabled(mAntiAliasingSetting.getValue() == 1);
			}
			else if(setting == mMusicVolumeSetting)
			{
				Profile.getInstance().setMusicVolumeSetting(mMusicVolumeSetting.getValue());
				// Converts the 0–10 step to a volume; step 7 becomes 0.7.
				AudioPlayer.getInstance().setMusicVolume(mMusicVolumeSetting.getValue() * 0.1f);
			}
			else if(setting == mSfxVolumeSetting)
			{
				Profile.getInstance().setSfxVolumeSetting(mSfxVolumeSetting.getValue());
				AudioPlayer.getInstance().setSfxVolume(mSfxVolumeSetting.getValue() * 0.1f);
			}
			else if(setting == mLanguageSetting)
			{
				// The new language code is stored in the Profile before onLanguageChange reloads
				// the strings.
				Profile.getInstance().setLanguage(mLanguageSetting.getStringValue());

				onLanguageChange();
			}
		}

		/// <summary>
		/// Clears the string cache, re-initialises the strings held by type lists, messages and
		/// description items, and drops the GuiStyles instance. It then rebuilds the settings so
		/// their names and values appear in the new language.
		/// </summary>
		private void onLanguageChange()
		{
			StringList.clear();

			TypeListManager.getInstance().initStrings();
			Message.initStrings();
			DescriptionItem.initStrings();
			GuiStyles.destroyInstance();

			initSettings();
		}

		/// <summary>
		/// An x of -1 centres the label horizontally; any other x is used as its left edge. The
		/// label's top sits at 10% of the screen height (0.5H - 0.4H). The style is copied so the
		/// renderer's own style is left unchanged.
		/// </summary>
		private void renderTitle(string text, float x = -1)
		{
			float width = Screen.width * 0.2f;
			float height = Screen.height * 0.1f;
			float titleX = Screen.width * 0.5f, titleY = Screen.height * 0.5f;

			GUIStyle style = new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Title));
			GUI.Label(new Rect(x == -1 ? titleX - width * 0.5f : x, titleY - Screen.height * 0.4f, width, height), text, style);
		}

		public override void update(float timeStep)
		{
			base.update(timeStep);
			
			TitleScene.getInstance().updateOffset(ref mRightOffset);
		}

		/// <summary>
		/// Validates with the same rules used to build the list, then always requests full-screen
		/// mode.
		/// </summary>
		public static bool trySetResolution(int width, int height)
		{
			if(isValidResolution(width, height))
			{
				Screen.SetResolution(width, height, true);
				return true;
			}

			return false;
		}

		/// <summary>
		/// A mode is accepted only if it is at least 640x480, no wider than three times its height,
		/// and not taller than it is wide. 2560x1080 passes, 5760x1080 fails the width check (5760
		/// &gt; 3240), 1080x1920 fails as portrait, and square modes pass.
		/// </summary>
		public static bool isValidResolution(int width, int height)
		{
			if(width < 640 || height < 480)
			{
				return false;
			}

			if(width > height * 3)
			{
				return false;
			}

			if(height > width)
			{
				return false;
			}

			return true;
		}

		private Setting mLanguageSetting;
		private Setting mResolutionSetting;
		private Setting mQualitySetting;
		private Setting mAntiAliasingSetting;
		private Setting mMusicVolumeSetting;
		private Setting mSfxVolumeSetting;
		/// <summary>
		/// These hold the video and audio groups, drawn in that order before the language row; they
		/// are refilled by each initSettings call.
		/// </summary>
		private List<Setting> mVideoSettings = new List<Setting>();
		private List<Setting> mAudioSettings = new List<Setting>();

		private float mRightOffset;

		private GuiRenderer mGuiRenderer = new GuiRenderer();
	}
}
