/*
 * Fetches materials for buildables awaiting them. It tries each buildable in the list order,
 * picking one random resource type from that buildable's predicted pending costs. It claims the
 * update on the first successful fetch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Planetbase
{
    public class AiRuleGoGetConstructionMaterials : AiRule
    {
        public AiRuleGoGetConstructionMaterials()
        {
        }

        public override bool update( Character character )
        {
            if( hasCarryPriority(character) && hasBuildPriority( character ) && canBuild( character ) )
            {
                IList<Buildable> foundBuildables = Buildable.findAwaitingMaterials( character );
                for (int i = 0; i < foundBuildables.Count; ++i)
                {
                    Buildable buildable = foundBuildables[i];
                    // Null or empty predicted costs mean nothing is left to fetch for this
                    // buildable, so the next one is tried.
                    ResourceAmounts predictedAmounts = buildable.getPredictedPendingConstructionCosts( character );
                    if( null != predictedAmounts && false == predictedAmounts.isEmpty() )
                    {
                        // The integer Random.Range excludes its upper bound, so 3 entries give an
                        // index of 0, 1 or 2.
                        int resourceIndex = Random.Range( 0, predictedAmounts.getCount() );
                        ResourceType resourceType = predictedAmounts.get(resourceIndex).getResourceType();
                        // The buildable is the final target, so the character carries the resource
                        // onward after pickup; a failed search moves on to the next buildable.
                        if( goGetResource( character, buildable.getPosition(), buildable.getBuildLocation(), resourceType, buildable ) ) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
