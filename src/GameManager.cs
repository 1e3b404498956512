using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Runs the game for GameBehaviour: holds the current GameState and switches between states.
	/// A requested state takes over at the start of the next update, so no state is destroyed while
	/// its own update or onGui is still running. The new state's load() is then called once per
	/// update until it returns true, behind the loading screen if the state shows one; a challenge's
	/// briefing then waits for a key or a click. onStartUpdating() runs once before the state's
	/// first update, and states that ask for it fade in from black over a second.
	/// </summary>
	public class GameManager : Singleton<GameManager>
	{
		private const float FadeInTime = 1.0f;

		private GameState mState;
		private GameState mNextState;
		private bool mLoaded;
		private bool mStarted;
		private bool mKeyPressed;
		private bool mTitleSceneActive;
		private float mLoadingTime;
		private float mFadeAlpha;
		private int mFrameIndex;
		private ScreenRenderer mScreenRenderer = new ScreenRenderer();

		public GameManager()
		{
			// From here on a logged error stops the game and shows the error screen.
			ErrorManager.init();

			// The profile holds the language and settings everything else reads.
			Profile profile = Singleton<Profile>.getInstance();
			profile.load();

			QualitySettings.SetQualityLevel(profile.getQualitySetting());
			initQualitySettings();
			CameraManager.getInstance().setAntiAliasingEnabled(profile.getAaSetting() == 1);
		}

		/// <summary>
		/// Applies the extra settings of the engine's current quality level.
		/// </summary>
		public static void initQualitySettings()
		{
			ExtraQualityLevelSettings settings = ExtraQualitySettings.getQualityLevelSettings();
			Shader.globalMaximumLOD = settings.ShaderMaximumLod;
			QualitySettings.vSyncCount = settings.VSync ? 1 : 0;
		}

		/// <summary>
		/// Called every frame with real time. Managers that run whatever the state is are ticked
		/// here.
		/// </summary>
		public void update(float timeStep)
		{
			if(mState == null)
			{
				mNextState = new GameStateLogo();
			}

			if(mNextState != null)
			{
				switchState();
			}

			if(mStarted)
			{
				mState.update(timeStep);

				if(!mState.isCameraFixed())
				{
					CameraManager.getInstance().update(timeStep);
				}

				mFadeAlpha = Mathf.Max(mFadeAlpha - timeStep / FadeInTime, 0.0f);
				Singleton<ServerInterfaceManager>.getInstance().update(timeStep);
			}
			else
			{
				updateLoading(timeStep);
			}

			AudioPlayer.getInstance().update(timeStep);
			ParticleManager.getInstance().update(timeStep);
			Singleton<GuiStyles>.getInstance().update();
			mScreenRenderer.update(timeStep);
			ErrorManager.update(timeStep);
		}

		private void updateLoading(float timeStep)
		{
			if(!mLoaded)
			{
				// The wait lets the loading screen show and the music fade out before the first,
				// possibly long, stage runs.
				mLoadingTime += timeStep;
				if(mLoadingTime < mState.getLoadingWaitTime() || !mState.load())
				{
					return;
				}

				mLoaded = true;
				if(isChallengeBriefing())
				{
					return;
				}
			}
			else if(!mKeyPressed && !Input.GetMouseButtonDown(0))
			{
				return;
			}

			mStarted = true;
			mFadeAlpha = mState.shouldFadeIn() ? 1.0f : 0.0f;
			mState.onStartUpdating();
		}

		private bool isChallengeBriefing()
		{
			return mState.shouldShowLoadingScreen() && Singleton<ChallengeManager>.getInstance().isChallengeEnabled();
		}

		private void switchState()
		{
			if(mState != null)
			{
				mState.destroy();
			}

			mState = mNextState;
			mNextState = null;
			mLoaded = false;
			mStarted = false;
			mKeyPressed = false;
			mLoadingTime = 0.0f;

			// The title scene stays while moving between title states.
			if(mState.isTitleState() != mTitleSceneActive)
			{
				if(mTitleSceneActive)
				{
					TitleScene.destroyInstance();
				}
				else
				{
					TitleScene.getInstance().create();
				}
				mTitleSceneActive = !mTitleSceneActive;
			}

			if(mState.shouldShowLoadingScreen())
			{
				mScreenRenderer.loadHint();
				MusicManager.getInstance().onLoading();
			}
		}

		/// <summary>
		/// Fixed timestep; the frame index counts the fixed updates of the running states from 0 to 63,
		/// the cycle in which every object ticks once.
		/// </summary>
		public void fixedUpdate(float timeStep)
		{
			if(mStarted)
			{
				mState.fixedUpdate(timeStep, mFrameIndex);
				CameraManager.getInstance().fixedUpdate(timeStep);
				DebugManager.getInstance().update(timeStep, mFrameIndex);
				mFrameIndex = (mFrameIndex + 1) & 63;
			}
		}

		public void onGui()
		{
			if(mState == null)
			{
				return;
			}

			if(mStarted)
			{
				if(mTitleSceneActive)
				{
					TitleScene.getInstance().onGui();
				}

				mState.onGui();

				if(mFadeAlpha > 0.0f)
				{
					mScreenRenderer.renderFade(mFadeAlpha);
				}
			}
			else if(mState.shouldShowLoadingScreen())
			{
				if(Singleton<ChallengeManager>.getInstance().isChallengeEnabled())
				{
					mScreenRenderer.renderLoadingChallenge(Singleton<ChallengeManager>.getInstance().getCurrentChallenge(), mLoaded);
				}
				else
				{
					mScreenRenderer.renderLoading(PlanetManager.getCurrentPlanet().getDefinition().LoadingBackground);
				}

				if(mLoaded && Event.current != null && Event.current.type == EventType.KeyDown)
				{
					mKeyPressed = true;
				}
			}
			else if(mState.shouldFadeIn())
			{
				// Black until the state has loaded and its fade-in starts.
				mScreenRenderer.renderFade(1.0f);
			}

			DebugManager.getInstance().onGui();

			// Toast messages; the error screen itself is drawn by GameBehaviour.
			ErrorManager.render();
		}

		public bool isEndOfFramePending()
		{
			return mStarted && mState.isEndOfFramePending();
		}

		public void onEndOfFrame()
		{
			if(mStarted)
			{
				mState.onEndOfFrame();
			}
		}

		/// <summary>
		/// Closes the connection to the store's client.
		/// </summary>
		public void onQuit()
		{
			ServerInterfaceManager.destroyInstance();
		}

		public void setGameStateTitle()
		{
			mNextState = new GameStateTitle(mState);
		}

		public void setGameStateLocationSelection()
		{
			mNextState = new GameStateLocationSelection();
		}

		public void setGameStateGameNew(int seed, int planetIndex, bool tutorial, Challenge challenge = null)
		{
			mNextState = new GameStateGame(seed, planetIndex, tutorial, challenge);
		}

		public void setGameStateGameLoad(string path, int planetIndex, Challenge challenge)
		{
			mNextState = new GameStateGame(path, planetIndex, challenge);
		}

		/// <summary>
		/// Loads the most recent valid save; the title only offers this when one exists.
		/// </summary>
		public void setGameStateGameContinue()
		{
			SaveData saveData = SaveData.getMostRecentSave();
			if(saveData != null)
			{
				setGameStateGameLoad(saveData.getPath(), saveData.getPlanetIndex(), saveData.createChallenge());
			}
		}

		public void setGameStateLoadGame()
		{
			mNextState = new GameStateLoadGame();
		}

		public void setGameStateSettings()
		{
			mNextState = new GameStateSettings();
		}

		public void setGameStateControls()
		{
			mNextState = new GameStateControls();
		}

		public void setGameStateCredits()
		{
			mNextState = new GameStateCredits();
		}

		public void setGameStateAchievements()
		{
			mNextState = new GameStateAchievements();
		}

		public void setGameStateChallengeSelection()
		{
			mNextState = new GameStateChallengeSelection();
		}
	}
}
