namespace Planetbase
{
    public class AiRuleAttack : AiTargetRule
    {
        public AiRuleAttack()
        {
        }

        /// <summary>
        /// Starts a fight with the enemy walked to while it is still standing. The interaction
        /// makes both sides fight back.
        /// </summary>
        public override bool update(Character character)
        {
            Character enemy = character.getTargetCharacter();
            if (enemy != null && character.isEnemy(enemy) && false == enemy.isKo())
            {
                Interaction.create<InteractionCombat>(character, enemy);
                return true;
            }
            return false;
        }

        /// <summary>
        /// How close to get to an enemy before fighting: shooting range when armed, punching
        /// range otherwise (InteractionCombat punches within 1.5 and ends past 10).
        /// </summary>
        public static float getCombatRange(Character character)
        {
            return character.hasStatusFlag(Character.StatusFlagArmed) ? 6.0f : 1.0f;
        }
    }
}
