/*
 * Shows the company logo at startup, fades it in and out on a timer, and then switches to the
 * title screen, either after seven seconds or on a mouse press. The constructor creates the
 * camera, menu sound and server singletons early, and load applies the resolution saved in the
 * profile.
 */
using UnityEngine;

namespace Planetbase
{
	public class GameStateLogo : GameState
	{
		public GameStateLogo()
		{
			// Camera
			CameraManager.getInstance().onLogoStart();

			// Sound
			SoundListMenu.getInstance();

			// Server
			Singleton<ServerInterfaceManager>.getInstance();
		}

		public override void onGui()
		{
			float alpha = 1.0f;
			if(mTimer < 3.0f)
			{
				// Alpha is 0 until 2 s, rises to 1 at 3 s, and falls back to 0 between 5 and 6 s;
				// for example, 2.5 s and 5.5 s both give 0.5.
				alpha = Mathf.Clamp01(mTimer - 2.0f);
			}
			else if(mTimer > 5.0f)
			{
				alpha = Mathf.Clamp01(6.0f - mTimer);
			}
			mScreenRenderer.renderLogo(ResourceList.getInstance().TextureCompanyLogo, alpha);
		}

		public override bool isCameraFixed()
		{
			return true;
		}

		public override bool load()
		{
			Profile profile = Singleton<Profile>.getInstance();
			GameStateSettings.trySetResolution(profile.getResolutionWidth(), profile.getResolutionHeight());

			return true;
		}

		public override bool shouldFadeIn()
		{
			return true;
		}

		public override void update(float timeStep)
		{
			// Each step is capped at 0.025 s so a long frame cannot skip the fade.
			mTimer += Mathf.Min(timeStep, 0.025f);
			if(mTimer >= 7.0f || Input.GetMouseButton(0))
			{
				GameManager.getInstance().setGameStateTitle();
			}
		}

		private ScreenRenderer mScreenRenderer  = new ScreenRenderer();
		private float mTimer = 0.0f;
	};
};
