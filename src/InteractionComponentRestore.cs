/*
 * Restores a character's indicators while it uses a component. Each update raises every indicator
 * that has a positive recovery time on the component type by timeStep divided by that time; at
 * timeStep 1, a recovery time of 100 adds 0.01. Only the primary recovery indicator decides the
 * end, apart from the base component limits.
 */
namespace Planetbase
{
	// Interaction use to restore character's indicators through use of construction components (e.g. rest locations, exercise locations, decon locations, etc.)
	public class InteractionComponentRestore : InteractionComponent
	{
		public InteractionComponentRestore()
		{
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;
			
			bool indicatorFilled = false;
			ComponentType componentType = getComponent().getComponentType();
			// Indicator values 0 through 7 are checked.
			for(int i = 0; i < 8; ++i)
			{
				float recoveryTime = componentType.getStatusRecoveryTime((CharacterIndicator)i);
				if(recoveryTime > 0.0f)
				{
					if((CharacterIndicator)i == componentType.getPrimaryStatusRecovery())
					{
						indicatorFilled = mCharacter.restoreStatus((CharacterIndicator)i, timeStep / recoveryTime);
					}
					else
					{
						mCharacter.restoreStatus((CharacterIndicator)i, timeStep / recoveryTime);
					}
				}
			}
			
			return indicatorFilled;
		}

		public override bool isRestoreStatusInteraction()
		{
			return true;
		}

		public override string getDescription()
		{
			return getComponent().getComponentType().getUsageDescription();
		}

		public override string getPassiveDescription()
		{
			return getComponent().getComponentType().getPassiveUsageDescription(mCharacter.getName());
		}
	};
}
