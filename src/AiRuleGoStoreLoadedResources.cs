/*
 * Takes an untraded loaded resource to storage, for characters fit for critical work. A storage
 * component for that type is tried first, then a slot in a storage module.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoStoreLoadedResources : AiRule
    {
        public AiRuleGoStoreLoadedResources()
        {
        }

        public override bool update( Character character )
        {
            if (character.isFitForCriticalWork())
            {
                Resource loadedResource = character.getLoadedResource();
                if (null != loadedResource && false == loadedResource.isTraded())
                {
                    // Components dedicated to the type win over general storage modules.
                    ConstructionComponent component = Module.findStorageComponent(character, loadedResource.getResourceType());
                    if (null != component)
                    {
                        return goTarget(character, component);
                    }

                    // Here the slot is picked by the module from the character's position; no
                    // module or slot means the rule passes.
                    Module storageModule = Module.findStorage(character);
                    if (null != storageModule)
                    {
                        StorageSlot storageSlot = storageModule.findStorageSlot(character.getPosition());
                        if (null != storageSlot)
                        {
                            return goTarget( character, new Target( storageModule, storageSlot.getPosition() ) );
                        }
                    }
                }
            }

            return false;
        }
    }
}
