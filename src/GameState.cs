namespace Planetbase
{
	/// <summary>
	/// One screen of the game. GameManager calls load() once per update until it returns true,
	/// then onStartUpdating() once, then update, fixedUpdate and onGui every frame until the next
	/// state replaces this one and destroy() is called. The defaults describe a state with nothing
	/// to load, no loading screen, no fade-in and a camera the player does not move.
	/// </summary>
	public abstract class GameState
	{
		protected GameState()
		{
		}

		public virtual bool load()
		{
			return true;
		}

		public virtual void onStartUpdating()
		{
		}

		/// <summary>
		/// Title states share the animated title scene, which moves on with their update.
		/// </summary>
		public virtual void update(float timeStep)
		{
			if(isTitleState())
			{
				TitleScene.getInstance().update(timeStep);
			}
		}

		public virtual void fixedUpdate(float timeStep, int frameIndex)
		{
		}

		public virtual void onGui()
		{
		}

		public virtual void destroy()
		{
		}

		/// <summary>
		/// True for the screens drawn over the title scene; moving between two of them keeps the
		/// scene.
		/// </summary>
		public virtual bool isTitleState()
		{
			return false;
		}

		/// <summary>
		/// False lets CameraManager move the camera with the player's input.
		/// </summary>
		public virtual bool isCameraFixed()
		{
			return true;
		}

		public virtual bool shouldFadeIn()
		{
			return false;
		}

		public virtual bool shouldShowLoadingScreen()
		{
			return false;
		}

		/// <summary>
		/// Seconds the loading screen stays up before the first load() call.
		/// </summary>
		public virtual float getLoadingWaitTime()
		{
			return 0.0f;
		}

		public virtual bool isEndOfFramePending()
		{
			return false;
		}

		public virtual void onEndOfFrame()
		{
		}
	}
}
