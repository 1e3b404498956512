/*
 * Takes an untraded loaded resource to any transformer component accepting its type, for
 * characters fit for critical work.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoFillTransformers : AiRule
    {
        public AiRuleGoFillTransformers()
        {
        }

        public override bool update( Character character )
        {
            if( true == character.isFitForCriticalWork() )
            {
                Resource loadedResource = character.getLoadedResource();
                if( null != loadedResource && false == loadedResource.isTraded() )
                {
                    // Unlike the emergency spares rule, no component type is imposed on the
                    // search.
                    ConstructionComponent transformer = ConstructionComponent.findTransformer( character, loadedResource.getResourceType() );
                    if( null != transformer )
                    {
                        // Resource point 0 gives the drop pose; without it the component is
                        // approached with the combined radii.
                        Transform anchorTransform = transformer.getResourcePoint(0);
                        if (anchorTransform != null)
                        {
                            return goTarget(character, new Target(transformer, anchorTransform.position, anchorTransform.rotation));
                        }
                        return goTarget( character, transformer );
                    }
                }
            }

            return false;
        }
    }
}
