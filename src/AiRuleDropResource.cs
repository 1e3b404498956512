/*
 * Unloads any resource the character carries in place, with state Idle, and claims the update;
 * with empty hands the rule passes.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleDropResource : AiRule
    {
        public AiRuleDropResource()
        {
        }

        public override bool update(Character character)
        {
            Resource resource = character.getLoadedResource();
            if( null != resource )
            {
                // Drop loaded resource
                character.unloadResource( Resource.State.Idle );
                return true;
            }

            return false;
        }
    }
}
