/*
 * Sends an empty-handed character with a suboptimal condition to a free repair component;
 * otherwise the rule passes.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoSelfRepair : AiRule
    {
        public AiRuleGoSelfRepair()
        {
        }

        public override bool update(Character character)
        {
            if (false == character.isLoaded())
            {
                // Goes to a free component matching ComponentType.FlagRepair when condition is suboptimal.
                if (character.isStatusSuboptimal(CharacterIndicator.Condition) )
                {
                    ConstructionComponent repairChair = ConstructionComponent.findFree(character, ComponentType.FlagRepair);
                    if( null != repairChair ) {
                        return goTarget( character, repairChair );
                    }
                }
            }

            return false;
        }
    }
}
