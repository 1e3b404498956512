using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoEmergencyFoodMaintenance : AiRule
    {
        public AiRuleGoEmergencyFoodMaintenance()
        {
        }

        public override bool update(Character character)
        {
            // Runs only while the colony is low on food, for specializations with flag 512.
            // Damaged components matching the specialization get direct repair.
            if (character.getSpecialization().hasFlag(512) && canBuild(character) && Singleton<Colony>.getInstance().isLowOnFood())
            {
                ConstructionComponent foodConstruction = ConstructionComponent.findDamaged( character, character.getSpecialization() );
                if( null != foodConstruction )
                {
                    return goTarget( character, foodConstruction );
                }
            }

            return false;
        }
    }
}
