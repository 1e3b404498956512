/*
 * Sends an empty-handed character with suboptimal health, or with any condition, to a free healing
 * component. With no free component the rule passes.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoGetHealing : AiRule
    {
        public AiRuleGoGetHealing()
        {
        }

        public override bool update(Character character)
        {
            if (false == character.isLoaded())
            {
                if (character.isStatusSuboptimal(CharacterIndicator.Health) || null != character.getCondition() )
                {
                    ConstructionComponent medicalBay = ConstructionComponent.findFree(character, ComponentType.FlagHeal );
                    if( null != medicalBay ) {
                        return goTarget( character, medicalBay );
                    }
                }
            }

            return false;
        }
    }
}
