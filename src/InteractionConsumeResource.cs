using UnityEngine;

namespace Planetbase
{
	// Interaction of eating or drinking, which uses structure component like vending machine, or it just takes whatever is stored in the inventory.
	public class InteractionConsumeResource : InteractionComponent
	{
		public InteractionConsumeResource()
		{
		}

		public override void destroy()
		{
			// If some item is still in the consumption process, then destroy it
			if(mCharacter.isLoaded())
				mCharacter.destroyResource();

			base.destroy();
		}

		protected override void init(Character character, Selectable selectable)
		{
			base.init(character, selectable);
		}

		protected override void postInit()
		{
			base.postInit();
			
			// position loaded resource at the correct resource release point (either anchor point or inside component spout)
			Resource resource = mCharacter.getLoadedResource();
			if(resource != null)
			{
				Transform releasePoint = null;
				// Resources with flag 8 are held at the character's anchor point and follow it.
				// Others go to the component's resource point.
				if(resource.hasFlag(8))
					releasePoint = mCharacter.getAnchorPoint();
				else
					releasePoint = getComponent().getResourcePoint(mInteractionPoint);
				if(releasePoint != null)
				{
					resource.unpack(releasePoint.position, releasePoint.rotation);
					if(resource.hasFlag(8))
						resource.getGameObject().transform.parent = releasePoint;
				}
			}
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;

			Resource resource = mCharacter.getLoadedResource();
			if(resource == null || resource.isDestroyed())
				return true;
			
			ResourceType resourceType = resource.getResourceType();
			for(int i = 0; i < 8; ++i)
			{
				// Some components\structures boost subset of status indicators when used (like drinking soda from vending machine restores your energy).
				float recoveryTime = getComponent().getComponentType().getStatusRecoveryTime((CharacterIndicator)i);
				if(recoveryTime > 0.0f)
					mCharacter.restoreStatus((CharacterIndicator)i, timeStep / recoveryTime);
			}
			
			// Produce progress is indicating consumption progress of resources like food and drinks (usually depleting all three indicators - health, energy, morale)
			float produceTime = resourceType.getConsumptionTime();
			ResourceSubtype subtype = resource.getSubtype();
			if(subtype == ResourceSubtype.Salad || subtype == ResourceSubtype.Pasta || subtype == ResourceSubtype.Burger)
			{
				// eating these foods restores morale a bit
				float moraleAmount = timeStep * 0.025f / produceTime;
				mCharacter.restoreStatus(CharacterIndicator.Morale, moraleAmount);
			}
			
			float produceAmount = resourceType.getStatusRecoveryAmount();
			if(produceAmount > 0.0f)
			{
				float increment = timeStep * produceAmount / produceTime;
				// Ends when the recovery indicator is full or the consumption time has passed,
				// whichever comes first.
				if(mCharacter.restoreStatus(resourceType.getStatusRecovery(), increment) || mTime > produceTime)
				{
					// Destroy loaded resource, once it has been consumed, along with the produce box
					mCharacter.destroyResource();
					if(ResourceType.isMealSubtype(subtype))
						mCharacter.onMealEaten(subtype);
					return true;
				}
			}
			return false;
		}

		public override string getDescription()
		{
			string description = base.getDescription();
			Resource resource = mCharacter.getLoadedResource();
			if(resource != null)
				description += StringList.get("consuming", resource.getName());
			return description;
		}

		public override bool isRestoreStatusInteraction()
		{
			return true;
		}
	};
}
