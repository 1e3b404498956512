/*
 * Sends a character that can work to an unoperated component matching its specialization.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoOperate : AiRule
    {
        Priority mPriority;

        public AiRuleGoOperate(Priority priority)
        {
            mPriority = priority;
        }

        public override bool update( Character character )
        {
            if( canWork(character) )
            {
                // Only HighPriorityOnly narrows the search; EmptyOnly and All search alike.
                ConstructionComponent hireableComponent = ConstructionComponent.findUnoperated(character, character.getSpecialization(), Priority.HighPriorityOnly == mPriority);
                if( null != hireableComponent ) {
                    // The anchor pose is used when present; otherwise the component is approached
                    // with the combined radii.
                    Transform anchorTransform = hireableComponent.getAnchorPoint();
                    if (anchorTransform != null)
                    {
                        return goTarget(character, new Target(hireableComponent, anchorTransform.position, anchorTransform.rotation));
                    }
                    return goTarget( character, hireableComponent );
                }
            }

            return false;
        }
    }
}
