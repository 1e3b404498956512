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
            // Runs only while the colony is low on food, for specializations with Specialization.FlagFoodMaintainer.
            // Damaged components matching the specialization get direct repair.
            if (character.getSpecialization().hasFlag(Specialization.FlagFoodMaintainer) && canBuild(character) && Singleton<Colony>.getInstance().isLowOnFood())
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
