using System.Collections.Generic;

namespace Planetbase
{
    public class AiRuleDeliverResource : AiTargetRule
    {
        public AiRuleDeliverResource()
        {
        }

        /// <summary>
        /// Hands the carried resource over at the place it was brought to: a buildable still
        /// waiting for that material, a component that takes it (a transformer's input or a
        /// storage component), a storage module, or the merchant ship it is traded to. The
        /// character then goes idle, except at the ship, where it waits until the ship takes the
        /// resource from it.
        /// </summary>
        public override bool update(Character character)
        {
            Resource resource = character.getLoadedResource();
            if (null == resource)
            {
                return false;
            }

            ResourceType resourceType = resource.getResourceType();
            Selectable target = character.getTargetSelectable();
            Buildable buildable = target as Buildable;
            ConstructionComponent component = target as ConstructionComponent;
            Module module = target as Module;
            if (resource.isTraded())
            {
                MerchantShip merchantShip = target as MerchantShip;
                return null != merchantShip && resource.getTraderId() == merchantShip.getId() && merchantShip.isLanded();
            }
            else if (null != buildable && buildable.isAwaitingMaterials() && buildable.getPendingConstructionCosts().containsResourceType(resourceType))
            {
                // Delivered materials stay on the site, used up as the building progresses.
                buildable.addConstructionMaterial(resource);
                character.unloadResource(Resource.State.Used);
            }
            else if (null != component && component.isOperational() && canTake(component, resourceType))
            {
                character.embedResource(component, Resource.State.Embedded);
            }
            else if (null != module && module.hasFlag(ModuleType.FlagStorage) && module.isOperational())
            {
                character.storeResource(module);
            }
            else
            {
                return false;
            }

            character.setIdle();
            return true;
        }

        private static bool canTake(ConstructionComponent component, ResourceType resourceType)
        {
            List<ResourceType> neededResources = component.getNeededResources();
            return null != neededResources && neededResources.Contains(resourceType);
        }
    }
}
