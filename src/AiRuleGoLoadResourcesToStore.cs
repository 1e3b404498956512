/*
 * Picks up storable resources for carriers that can work. Medical supplies are tried first, then
 * guns, each only if a storage component for that type exists. After that, any storable resource
 * goes to a storage module.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoLoadResourcesToStore : AiRule
    {
        public AiRuleGoLoadResourcesToStore()
        {
        }

        public override bool update(Character character)
        {
            if (hasCarryPriority(character) && canWork(character) )
            {
                if (goGetResourceToStore(character, ResourceTypeList.MedicalSuppliesInstance))
                    return true;

                if (goGetResourceToStore(character, ResourceTypeList.GunInstance))
                    return true;

                // The module becomes the final target, so the character carries the picked-up
                // resource there.
                Module module = Module.findStorage(character);
                if (null != module)
                {
                    Resource resource = Resource.findStorable(character );
                    if (null != resource)
                    {
                        return goTarget(character, resource, module);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A resource is only sought when a storage component for resourceType exists, and that
        /// component is queued as the destination.
        /// </summary>
        private bool goGetResourceToStore(Character character, ResourceType resourceType)
        {
            ConstructionComponent component = Module.findStorageComponent(character, resourceType);
            if (null != component)
            {
                Resource resource = Resource.findStorable(character, resourceType, true);
                if (null != resource)
                {
                    return goTarget(character, resource, component);
                }
            }

            return false;
        }
    }
}
