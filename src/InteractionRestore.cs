using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Interaction of character healing (humans) or restoring indicators (bots) of another character.
	public class InteractionRestore : InteractionCharacters
	{
		public InteractionRestore()
		{
		}

		protected override void postInit()
		{
			base.postInit();
			
			// move characters close together and orient them correctly to each other
			mCharacter.setPosition(mSelectable.getPosition() + mSelectable.getTransform().right * 0.75f);
			mCharacter.lookAt(mSelectable.getPosition());

			// If character was carrying something before interaction, then the resource detaches from character and plops on the ground
			Resource resource = mCharacter.getLoadedResource();
			if(resource != null)
			{
				resource.detach();
				resource.setPosition(mCharacter.getPosition() + mCharacter.getTransform().right * 0.75f);
				resource.setRotation(mCharacter.getRotation());
				resource.drop(Resource.State.Loaded);
			}
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;

			// restore selectable's indicators
			Character selectableCharacter = mSelectable as Character;
			// Full restore takes 50 s. The selectable must be a Character, otherwise the cast
			// yields null.
			if(selectableCharacter.restore(timeStep / 50f))
			{
				// character has been restored to full health and other indicators
				if(mCharacter.isLoaded())
					mCharacter.destroyResource(); // this can happen if consume interaction is automatically triggered by restore indicator condition interaction
				return true;
			}
			return false;
		}

		public override string getDescription()
		{
			if(mSelectable is Human)
				return base.getDescription() + StringList.get("healing", mSelectable.getName());
			else
				return base.getDescription() + StringList.get("maintaining", mSelectable.getName());
		}

		public override string getPassiveDescription()
		{
			// For humans the text is built with getDescription rather than getPassiveDescription.
			if(mSelectable is Human)
				return base.getDescription() + StringList.get("being_healed", mCharacter.getName());
			else
				return StringList.get("being_maintained", mCharacter.getName());
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			List<CharacterAnimation> characterAnimations = new List<CharacterAnimation>();
			if(character == mCharacter)
			{
				if(mSelectable is Human)
					characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Heal, character.getWorkSpeed()));
				else if(mSelectable is Bot)
					characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.WorkRepair, character.getWorkSpeed()));
			}
			
			// A bot being repaired gets its own animation. The result is null when no animation
			// applies.
			if((character == mSelectable) && (mSelectable is Bot))
				characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.BeingRepaired, 1.0f));
			
			return characterAnimations.Count > 0 ? characterAnimations : null;
		}

		public override bool isRestoreStatusInteraction()
		{
			return true;
		}
	};
}
