/*
 * Sends a character fit for work with build priority to repair the buildable picked by
 * findBuildableToRepair. It goes only when it either needs no resource and has empty hands, or
 * already carries the needed resource type.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoRepair : AiRule
    {
        public AiRuleGoRepair()
        {
        }

        public override bool update( Character character )
        {
            if( character.isFitForWork() && hasBuildPriority( character ) )
            {
                Buildable brokenBuildable = findBuildableToRepair( character );
                if( null != brokenBuildable )
                {
                    Target target = new Target( brokenBuildable );
                    // Unknown means the target's own location decides the routing, unless an
                    // airlock construction sets it below.
                    Location targetLocation = Location.Unknown;
                    Construction brokenConstruction = brokenBuildable as Construction;
                    if (null != brokenConstruction)
                    {
                        // Target.FlagIgnoreLocks only when both the construction and the character are
                        // inside.
                        if (Location.Interior == brokenConstruction.getLocation() && Location.Interior == character.getLocation())
                        {
                            target.setFlag(Target.FlagIgnoreLocks);
                        }
                        target.setRadius(brokenConstruction.getRepairRadius());
                        target.setPosition(brokenConstruction.getFloorPosition());
                        // For ModuleType.FlagAirlock constructions the character's own location overrides routing,
                        // so no airlock trip is started.
                        if (brokenConstruction.hasFlag(ModuleType.FlagAirlock)) {
                            targetLocation = character.getLocation();
                        }
                    }
                    ResourceType resourceType = brokenBuildable.getRepairResource();
                    // A repair needing no resource proceeds only with empty hands. One needing a
                    // resource proceeds only while that type, found by its class name, is carried.
                    // Otherwise the rule passes.
                    if ((null == resourceType && false == character.isLoaded()) || (null != resourceType && character.isCarrying(TypeList<ResourceType, ResourceTypeList>.find(resourceType.GetType().Name))))
                    {
                        // A component with an anchor is approached at that pose. That target does
                        // not carry the radius, flag or location set for constructions above.
                        ConstructionComponent brokenComponent = brokenBuildable as ConstructionComponent;
                        if (null != brokenComponent)
                        {
                            Transform anchorTransform = brokenComponent.getAnchorPoint();
                            if (anchorTransform != null)
                            {
                                return goTarget(character, new Target(brokenComponent, anchorTransform.position, anchorTransform.rotation));
                            }
                        }
                        return goTarget( character, target, null, targetLocation );
                    }
                }
            }

            return false;
        }
    }
}
