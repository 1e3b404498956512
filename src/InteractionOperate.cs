/*
 * Keeps a character operating a component until the base limits or the per-update checks end it,
 * and plays the type's usage animations at the character's work speed.
 */
using System.Collections.Generic;

namespace Planetbase
{
	// Interaction of operating structure component, like research station or hydroponics farm.
	public class InteractionOperate : InteractionComponent
	{
		public InteractionOperate()
		{
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;
			
			ConstructionComponent component = getComponent();
			// Ends after mTime passes 65, or when the parent construction isn't survivable for the
			// character, the component isn't operational or can't produce, or the character isn't
			// fit for work.
			if(mTime > 65f || !component.getParentConstruction().isSurvivable(mCharacter) || !component.isOperational() || !component.canProduce() || !mCharacter.isFitForWork())
				return true;
			return false;
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			// Each animation gets the character's work speed, so at 1.5 they play at speed 1.5.
			List<CharacterAnimation> characterAnimations = getComponent().getComponentType().getUsageAnimations();
			for(int i = 0; i < characterAnimations.Count; ++i)
				characterAnimations[i].setSpeed(character.getWorkSpeed());
			return characterAnimations;
		}

		public override string getDescription()
		{
			return base.getDescription() + StringList.get("operating", mSelectable.getName());
		}

		public override string getPassiveDescription()
		{
			return StringList.get("being_operated", mCharacter.getName());
		}
	};
}
