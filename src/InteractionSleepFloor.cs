using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	// Interaction of character sleeping on the ground (outside of the housing)
	public class InteractionSleepFloor : InteractionCharacters
	{
		/// <summary>
		/// Cleared on load, so a character restored from a save does not lie down a second time.
		/// </summary>
		private bool mPlayInTransition = true; // used when loaded from a savegame

		public InteractionSleepFloor()
		{
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;

			// Sleep fills fully over 450 s. Morale decays ten times more slowly, taking 4500 s to
			// fall all the way.
			float restoreTime = 450f;
			float decayTime = restoreTime * 10;

			if(mCharacter.restoreStatus(CharacterIndicator.Sleep, timeStep / restoreTime))
				return true; // sleep wore off and character is not tired

			// morale decays due to not sleeping in one's own or decent bed
			mCharacter.decayIndicator(CharacterIndicator.Morale, timeStep / decayTime);
			return false;
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			List<CharacterAnimation> characterAnimations = new List<CharacterAnimation>();
			characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.SleepFloor, 1.0f));
			return characterAnimations;
		}

		public override CharacterAnimation getCharacterAnimationInTransition(Character character)
		{
			return mPlayInTransition ? new CharacterAnimation(CharacterAnimationType.SleepFloorLieDown, 1.0f) : null;
		}

		public override CharacterAnimation getCharacterAnimationOutTransition(Character character)
		{
			return new CharacterAnimation(CharacterAnimationType.SleepFloorWakeup, 1.0f);
		}

		public override bool isRestoreStatusInteraction()
		{
			return true;
		}

		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			// The in-transition played before the game was saved.
			mPlayInTransition = false; // in-transition is already played
		}

		public override string getDescription()
		{
			string description = base.getDescription();
			description += StringList.get("sleeping");
			return description;
		}
	}
}
