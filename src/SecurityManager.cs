/*
 * Holds the base alert state and derives from it whether characters may go outside and which
 * specializations respond, fight or flee. It also starts and fades a looping red-alert sound as
 * the state changes.
 */
using UnityEngine;

namespace Planetbase
{
	public class SecurityManager : Singleton<SecurityManager>
	{
		private const int SpecializationFlagCombat = 32;

		private AlertState	mAlertState;
		/// <summary>
		/// A value of -1 means no alert loop is playing; otherwise it holds the id that playLoop
		/// returned.
		/// </summary>
		private int			mAlertSoundId = -1;

		public SecurityManager()
		{
		}
		
		public void setAlertState(AlertState alertState)
		{
			mAlertState = alertState;
			if(AlertState.NoAlert == mAlertState)
			{
				if(-1 != mAlertSoundId)
				{
					Singleton<AudioPlayer>.getInstance().fadeSound(mAlertSoundId);
					mAlertSoundId = -1;
				}
			}
			else
			{
				// This runs on every set to a state other than NoAlert, even if an alert is
				// already active, while the sound starts only once.
				Character.onAlert();
				
				if(-1 == mAlertSoundId)
				{
					mAlertSoundId = Singleton<AudioPlayer>.getInstance().playLoop(SoundList.getInstance().RedAlert,
						null);
				}
			}
		}
		
		public AlertState getAlertState()
		{
			return mAlertState;
		}
		
		public bool isGoingOutsideAllowed()
		{
			return AlertState.NoAlert == mAlertState;
		}
		
		public bool isSpecializationOnAlert(Specialization specialization)
		{
			return (AlertState.NoAlert != mAlertState) &&
				(specialization == SpecializationList.find<Medic>() ||
				specialization == SpecializationList.find<Guard>());
		}
		
		public bool isSpecializationCombating(Specialization specialization)
		{
			return (AlertState.RedAlert == mAlertState) || specialization.hasFlag(SpecializationFlagCombat);
		}
		
		public bool isSpecializationFleeing(Specialization specialization)
		{
			// This is exactly the negation of isSpecializationCombating, so every specialization
			// is either combating or fleeing, never both.
			return (AlertState.RedAlert != mAlertState) && !specialization.hasFlag(SpecializationFlagCombat);
		}
	}
}
