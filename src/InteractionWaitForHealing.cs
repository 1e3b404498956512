namespace Planetbase
{
	// Interaction type used to use structure component for healing. Interaction lasts until health reaches max value. See HealingTable.
	public class InteractionWaitForHealing : InteractionComponent
	{
		public InteractionWaitForHealing()
		{
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;
			
			return mCharacter.isStatusMaxedOut(CharacterIndicator.Health) && mCharacter.getCondition() == null;
		}
		
		public override bool isRestoreStatusInteraction()
		{
			return true;
		}
	};
}
