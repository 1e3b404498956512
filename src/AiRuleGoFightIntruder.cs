namespace Planetbase
{
    public class AiRuleGoFightIntruder : AiRule
    {
        /// <summary>
        /// An intruder already targeted by more characters than this is left to them.
        /// </summary>
        const int MaxAttackers = 2;

        public AiRuleGoFightIntruder()
        {
        }

        /// <summary>
        /// Combatants (guards, and everyone on red alert) go for the nearest detected intruder,
        /// stopping at fighting range; AiRuleAttack starts the fight on arrival.
        /// </summary>
        public override bool update(Character character)
        {
            if (character.isFitForCriticalWork() && Singleton<SecurityManager>.getInstance().isSpecializationCombating(character.getSpecialization()))
            {
                Guest intruder = Human.findNearestDetectedIntruder(character, MaxAttackers);
                if (null != intruder)
                {
                    return goTarget(character, new Target(intruder, AiRuleAttack.getCombatRange(character)));
                }
            }
            return false;
        }
    }
}
