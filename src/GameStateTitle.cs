/*
 * Runs the main title menu. It draws the game logo fading in, a right-hand background panel, a
 * column of menu buttons and a bottom row of icon buttons, and turns each click into a GameManager
 * state change. load works as a staged loader whose stage 1 calls init, which records whether any
 * saves exist so that Continue and Load can be greyed out. New Game and Challenges first open a
 * tutorial suggestion window unless the player has played the tutorial or has more than three
 * milestones. Like the settings screen, the menu slides in as TitleScene.updateOffset shrinks
 * mRightOffset.
 */
using UnityEngine;

namespace Planetbase
{
	public class GameStateTitle : GameState
	{
		public GameStateTitle(GameState previousState)
		{
			// Fade in only when arriving from a non-title state; switching between the title and
			// settings screens skips the fade.
			mShouldFadeIn = !previousState.isTitleState();
			mRightOffset = Screen.width * 0.25f;

			// Only on first arrival after the logo does the backdrop show the planet of the most
			// recent save, or index 0 if there is none; later returns keep the planet the player
			// switched to.
			if(previousState is GameStateLogo)
			{
				// Get planet of most recent save
				int planetIndex = 0;
				SaveData recentSave = SaveData.getMostRecentSave();
				if(recentSave != null)
				{
					planetIndex = recentSave.getPlanetIndex();
				}

				PlanetManager.getInstance().setCurrentPlanetIndex(planetIndex);
			}
		}

		public override bool isTitleState()
		{
			return true;
		}

		public override void onGui()
		{
			// Hide menu while the space key is held.
			if(Input.GetKey(KeyCode.Space))
			{
				return;
			}

			// The renderer is created on the first GUI pass.
			if(mGuiRenderer == null)
			{
				mGuiRenderer = new GuiRenderer();
			}

			ResourceList resourceList = ResourceList.getInstance();
			TitleTextures titleTextures = resourceList.Title;
			Texture2D titleTexture = titleTextures.GameTitle;

			Vector2 buttonSize = GuiRenderer.getMenuButtonSize(FontSize.Huge);

			Vector2 titleLocation = TitleScene.getInstance().getTitleLocation();
			Vector2 menuLocation = TitleScene.getInstance().getMenuLocation();

			float titleHeight = Screen.height * titleTexture.height / 1080f;
			float titleWidth = titleHeight * titleTexture.width / titleTexture.height;

			// mAlpha starts at 0 and rises in update, so the logo fades in while the rest of the
			// menu draws opaque.
			GUI.color = new Color(1.0f, 1.0f, 1.0f, mAlpha);
			GUI.DrawTexture(new Rect(titleLocation.x - titleWidth * 0.5f, titleLocation.y, titleWidth, titleHeight), titleTexture);
			GUI.color = Color.white;

			Texture2D rightTexture = titleTextures.BackgroundRight;
			float rightHeight = Screen.height * rightTexture.height / 1080f;
			float rightWidth = rightHeight * rightTexture.width / rightTexture.height;
			// Places the right-hand panel at 75% of the leftover vertical space instead of against
			// the bottom edge.
			GUI.DrawTexture(new Rect(Screen.width - rightWidth + mRightOffset, (Screen.height - rightHeight) * 0.75f, rightWidth, rightHeight), rightTexture);

			float y = menuLocation.y;
			float padding = buttonSize.y * 1.3f;
			// menuLocation marks the right edge of the button column, so the buttons are shifted
			// left by one button width.
			menuLocation.x -= buttonSize.x;
			menuLocation.x += mRightOffset;

			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("new_game"), FontSize.Huge))
			{
				if(canAlreadyPlay())
				{
					GameManager.getInstance().setGameStateLocationSelection();
				}
				else
				{
					// The window's OK starts the tutorial, while Cancel continues to the screen
					// the player chose through the given callback.
					renderTutorialRequestWindow(onWindowCancelNewGame);
				}
			}

			// With no saves, Continue and Load draw disabled; GUI.enabled is restored before the
			// remaining buttons.
			GUI.enabled = mAnySavegames;

			y += padding;
			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("continue_game"), FontSize.Huge))
			{
				GameManager.getInstance().setGameStateGameContinue();
			}
			y += padding;

			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("load_game"), FontSize.Huge))
			{
				GameManager.getInstance().setGameStateLoadGame();
			}
			GUI.enabled = true;

			y += padding;
			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("tutorial"), FontSize.Huge))
			{
				GameManager.getInstance().setGameStateGameNew(1, 0, true);
			}

			y += padding;
			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("challenges"), FontSize.Huge))
			{
				if(canAlreadyPlay())
				{
					GameManager.getInstance().setGameStateChallengeSelection();
				}
				else
				{
					renderTutorialRequestWindow(onWindowCancelChallenges);
				}
			}

			y += padding;
			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("settings"), FontSize.Huge))
			{
				GameManager.getInstance().setGameStateSettings();
			}

			y += padding;
			if(mGuiRenderer.renderTitleButton(new Rect(menuLocation.x, y, buttonSize.x, buttonSize.y), StringList.get("quit"), FontSize.Huge))
			{
				Application.Quit();
			}

			// The confirm window is drawn after the menu so it appears on top.
			if(mConfirmWindow != null)
			{
				mGuiRenderer.renderWindow(mConfirmWindow);
			}
					
			ServerInterfaceManager serverInterface = ServerInterfaceManager.getInstance();

			// The bottom row is centred from its total width, count × size + (count − 1) ×
			// padding. With a button height of 80, size is 60 and padding is 20, so four buttons
			// span 300 px starting at (W − 300)/2. Adding half of mRightOffset starts the row
			// below its final spot during the slide-in.
			int buttonCount = serverInterface.isWorkshopEnabled() ? 4 : 3;

			float bottomSize = buttonSize.y * 0.75f;
			float bottomPadding = buttonSize.y * 0.25f;
			Vector2 bottomTopLeft = new Vector2((Screen.width - buttonCount * bottomSize - (buttonCount - 1) * bottomPadding) * 0.5f, Screen.height - bottomSize - bottomPadding + mRightOffset * 0.5f);
			Rect bottomRect = new Rect(bottomTopLeft.x, bottomTopLeft.y, bottomSize, bottomSize);
			if(serverInterface.isWorkshopEnabled())
			{
				if(mGuiRenderer.renderButton(bottomRect, new GUIContent(null, resourceList.Icons.Workshop, StringList.get("steam_workshop"))))
				{
					serverInterface.openWorkshop();
				}
				bottomRect.x += bottomSize + bottomPadding;
			}

			if(mGuiRenderer.renderButton(bottomRect, new GUIContent(null, resourceList.Icons.Credits, StringList.get("credits"))))
			{
				GameManager.getInstance().setGameStateCredits();
			}
			bottomRect.x += bottomSize + bottomPadding;

			if(mGuiRenderer.renderButton(bottomRect, new GUIContent(null, resourceList.Icons.SwitchPlanet, StringList.get("switch_planet"))))
			{
				TitleScene.getInstance().switchPlanet();
			}
			bottomRect.x += bottomSize + bottomPadding;

			if(mGuiRenderer.renderButton(bottomRect, new GUIContent(null, resourceList.Icons.Achievements, StringList.get("achievements"))))
			{
				GameManager.getInstance().setGameStateAchievements();
			}
			bottomRect.x += bottomSize + bottomPadding;

			// Drawn last so the tooltip of any hovered icon button appears above everything else.
			mGuiRenderer.renderTooltip();
		}

		private bool canAlreadyPlay()
		{
			return Profile.getInstance().isTutorialPlayed() || Profile.getInstance().getTotalMilestoneCount() > 3;
		}

		private void renderTutorialRequestWindow(GuiDefinitions.Callback callback)
		{
			// The window has no OK parameters and OK always leads to onWindowOk; only the cancel
			// target varies with the caller.
			mConfirmWindow = new GuiConfirmWindow(StringList.get("play_tutorial_suggestion"), onWindowOk, null, null, 0);
			mConfirmWindow.setTitle(StringList.get("tutorial"));
			mConfirmWindow.setOnCancelCallback(callback);
			mConfirmWindow.setWidth(mConfirmWindow.getWidth() * 1.5f);
		}

		public override bool isCameraFixed()
		{
			return true;
		}

		public override void update(float timeStep)
		{
			base.update(timeStep);

			TitleScene.getInstance().updateOffset(ref mRightOffset);

			if(mAlpha < 1.0f)
			{
				// Fades at 0.5 per second, so the logo reaches full opacity in two seconds, capped
				// at 1.
				mAlpha += timeStep * 0.5f;
				if(mAlpha > 1.0f)
				{
					mAlpha = 1.0f;
				}
			}
		}

		private void init()
		{
			mAnySavegames = SaveData.anySaveGames();

			RenderSettings.fog = false;

			CameraManager.getInstance().onTitleScene();
		}

		/// <summary>
		/// Called repeatedly until it returns true. Each call advances one stage, with init running
		/// at stage 1; calls at stages 0 to 4 return false, so true comes on the sixth call.
		/// </summary>
		public override bool load()
		{
			if(mLoadStage < 5)
			{
				switch(mLoadStage)
				{
				case 1:
					init();
					break;
				}

				++mLoadStage;
				return false;
			}

			return true;
		}

		public override bool shouldFadeIn()
		{
			return mShouldFadeIn;
		}

		public void onWindowOk(object parameter)
		{
			GameManager.getInstance().setGameStateGameNew(1, 0, true);
		}

		public void onWindowCancelNewGame(object parameter)
		{
			GameManager.getInstance().setGameStateLocationSelection();
		}

		public void onWindowCancelChallenges(object parameter)
		{
			GameManager.getInstance().setGameStateChallengeSelection();
		}

		private GuiConfirmWindow mConfirmWindow;
		private int mLoadStage = 0;
		private float mRightOffset;
		private float mAlpha;

		private GuiRenderer mGuiRenderer;

		private bool mAnySavegames;
		private bool mShouldFadeIn;
	}
}
