/*
 * Takes an untraded loaded resource to a buildable awaiting that resource type, for characters fit
 * for critical work.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoDeliverConstructionMaterials : AiRule
    {
        public AiRuleGoDeliverConstructionMaterials()
        {
        }

        public override bool update( Character character )
        {
            if( true == character.isFitForCriticalWork() )
            {
                Resource loadedResource = character.getLoadedResource();
                if( null != loadedResource )
                {
                    if( false == loadedResource.isTraded() )
                    {
                        Buildable nearestBuildable = Buildable.findAwaitingMaterials( character, loadedResource.getResourceType() );
                        if( null != nearestBuildable )
                        {
                            // The aim point is random within half the radius, and the arrival
                            // radius is also half. Radius 6 gives a point within 3 units of the
                            // centre and a 3-unit arrival distance. The build location overrides
                            // routing.
                            Target target = new Target( nearestBuildable, nearestBuildable.getPosition() + MathUtil.randFlatVector( nearestBuildable.getRadius() * 0.5f ) );
                            target.setRadius(nearestBuildable.getRadius() * 0.5f);
                            return goTarget( character, target, null, nearestBuildable.getBuildLocation() );
                        }
                    }
                }
            }

            return false;
        }
    }
}
