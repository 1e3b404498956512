/*
 * Runs only while no Spares resource exists. A character fit for critical work carrying untraded
 * Metal or Bioplastic takes it to a SparesWorkshop transformer accepting that type, ahead of other
 * construction work.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoEmergencyFillSparesWorkshops : AiRule
    {
        public AiRuleGoEmergencyFillSparesWorkshops()
        {
        }

        public override bool update( Character character )
        {
            // Always prioritise basic spares manufacture, even if other constructs are waiting
            if( true == character.isFitForCriticalWork() && 0 == Resource.getCountOfType( ResourceTypeList.SparesInstance ) )
            {
                Resource loadedResource = character.getLoadedResource();
                if( null != loadedResource && false == loadedResource.isTraded() )
                {
                    ResourceType resourceType = loadedResource.getResourceType();
                    // Other resource types pass through to later rules.
                    if (resourceType == ResourceTypeList.MetalInstance || resourceType == ResourceTypeList.BioplasticInstance)
                    {
                        // Prioritize spares workshops for basic material resources
                        ConstructionComponent transformer = ConstructionComponent.findTransformer( character, loadedResource.getResourceType(), TypeList<ComponentType, ComponentTypeList>.find<SparesWorkshop>());
                        // The transformer search is narrowed to the SparesWorkshop component type.
                        if( null != transformer )
                        {
                            // Resource point 0 is used as the drop pose when present; otherwise
                            // the component is targeted with the combined radii.
                            Transform anchorTransform = transformer.getResourcePoint(0);
                            if (anchorTransform != null)
                            {
                                return goTarget(character, new Target(transformer, anchorTransform.position, anchorTransform.rotation));
                            }
                            return goTarget( character, transformer );
                        }
                    }

                }
            }

            return false;
        }
    }
}
