namespace Planetbase
{
    public class AiRuleAttack : AiTargetRule
    {
        /// <summary>
        /// Enemies farther than this from where they were walked to are not chased.
        /// </summary>
        const float MaxChaseDistance = 20.0f;

        public AiRuleAttack()
        {
        }

        /// <summary>
        /// Starts a fight with the enemy walked to while it is still standing, once within fighting
        /// range; an enemy that moved on meanwhile is chased. The interaction makes both sides
        /// fight back. An enemy passing an airlock is left alone: the airlock would carry it away
        /// from the fight.
        /// </summary>
        public override bool update(Character character)
        {
            Character enemy = character.getTargetCharacter();
            if (enemy != null && character.isEnemy(enemy) && false == enemy.isKo() && enemy.getLocation() == character.getLocation() && !(enemy.getFirstInteraction() is InteractionAirlock))
            {
                float range = getCombatRange(character);
                float distance = (enemy.getPosition() - character.getPosition()).magnitude;
                // 0.4 of slack still keeps an unarmed fighter within punching reach (1.5).
                if (distance < range + 0.4f)
                {
                    Interaction.create<InteractionCombat>(character, enemy);
                    return true;
                }
                if (distance < MaxChaseDistance)
                {
                    character.startWalking(new Target(enemy, range), (Selectable[])null);
                    return true;
                }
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
