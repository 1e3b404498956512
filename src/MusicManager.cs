/*
 * Sets the order of background music across menu, loading and gameplay using one countdown timer,
 * and passes every change to AudioPlayer. A new game waits 32 seconds and a loaded game 10 seconds
 * before game music starts. Tension music keeps playing while onTension keeps resetting a
 * 10-second timer; after that comes silence, then game music returns. When game music ends on its
 * own, 40 seconds of silence pass before the next track.
 */
namespace Planetbase
{
	public class MusicManager : Singleton<MusicManager>
	{
		private enum MusicType
		{
			None,
			Menu,
			Game,
			Tension
		}

		/// <summary>
		/// Value of the timer that means no countdown is running.
		/// </summary>
		private const float InvalidTime = -1.0f;

		public const float MusicTensionTime = 10.0f;
		public const float MusicStartNewGameTime = 32.0f;
		public const float MusicStartLoadGameTime = 10.0f;
		public const float BetweenMusicSilenceTime = 40.0f;

		private MusicType mMusicType;
		private float mGameMusicTimer = InvalidTime;
		private int mNextTrackIndex = -1;

		public void onTitle()
		{
			Singleton<AudioPlayer>.getInstance().playMusic(SoundListMenu.getInstance().Menu);
			mMusicType = MusicType.Menu;
			mGameMusicTimer = InvalidTime;
		}

		public void onLoading()
		{
			Singleton<AudioPlayer>.getInstance().stopMusic();
			mMusicType = MusicType.None;
			mGameMusicTimer = InvalidTime;
		}

		public void onGameLoadGame()
		{
			mGameMusicTimer = MusicStartLoadGameTime;
		}

		public void onGameNewGame(int trackIndex)
		{
			mGameMusicTimer = MusicStartNewGameTime;
			mNextTrackIndex = trackIndex;
		}

		public void onGameEnd()
		{
			Singleton<AudioPlayer>.getInstance().stopMusic();
			mMusicType = MusicType.None;
		}

		public void onTension()
		{
			if (mMusicType != MusicType.Tension)
			{
				// If other music is playing, AudioPlayer fades it and queues the tension music.
				Singleton<AudioPlayer>.getInstance().playMusic(SoundList.getInstance().Tension);
				mMusicType = MusicType.Tension;
			}
			// Each call restarts the window, so repeated tension events keep the tension music
			// going.
			mGameMusicTimer = MusicTensionTime;
		}

		public void update(float timeStep)
		{
			if (mGameMusicTimer != InvalidTime)
			{
				mGameMusicTimer -= timeStep;
				if (mGameMusicTimer < 0.0f)
				{
					if (mMusicType == MusicType.Tension)
					{
						// When tension expires, the music fades out and the new-game delay runs
						// before game music starts again.
						mGameMusicTimer = MusicStartNewGameTime;
						Singleton<AudioPlayer>.getInstance().stopMusic();
						mMusicType = MusicType.None;
					}
					else
					{
						mGameMusicTimer = InvalidTime;
						Singleton<AudioPlayer>.getInstance().playMusic(SoundList.getInstance().Game, mNextTrackIndex);
						mMusicType = MusicType.Game;
						// The chosen track is used once; later game music uses the default index
						// of -1.
						mNextTrackIndex = -1;
					}
				}
			}
			else if (mMusicType == MusicType.Game && !Singleton<AudioPlayer>.getInstance().isMusicPlaying())
			{
				// This is only reached when no timer is running, so the silence count starts after
				// game music has finished.
				mGameMusicTimer = BetweenMusicSilenceTime;
				mMusicType = MusicType.None;
			}
		}
	}
}
