/*
 * Fetches the repair resource for the buildable chosen by findBuildableToRepair, when the
 * character can work and has build priority.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoGetResourceToRepair : AiRule
    {
        public AiRuleGoGetResourceToRepair()
        {
        }

        public override bool update( Character character )
        {
            if( canWork(character) && false == character.isLoaded() )
            {
                Buildable parent = findBuildableToRepair( character );
                if( null != parent )
                {
                    // Buildables with no repair resource need no fetch, so this rule passes for
                    // them.
                    ResourceType repairResource = parent.getRepairResource();
                    if( null != repairResource && hasBuildPriority( character ) && null != parent ) {
                        return goGetResource( character, parent.getPosition(), parent.getBuildLocation(), repairResource, parent );
                    }
                }
            }

            return false;
        }
    }
}
