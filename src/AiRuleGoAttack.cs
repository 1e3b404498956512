using System.Collections.Generic;

namespace Planetbase
{
    public class AiRuleGoAttack : AiRule
    {
        /// <summary>
        /// Seconds between an intruder's decisions to attack.
        /// </summary>
        const float RageDecisionTime = 20.0f;

        /// <summary>
        /// Colonists farther away than this are not gone after.
        /// </summary>
        const float AttackRadius = 40.0f;

        public AiRuleGoAttack()
        {
        }

        /// <summary>
        /// Every RageDecisionTime an intruder goes for the nearest standing colonist in its own
        /// location, stopping at fighting range; AiRuleAttack starts the fight on arrival.
        /// </summary>
        public override bool update(Character character)
        {
            Human human = character as Human;
            if (null != human && human.getTimeSinceRageDecision() > RageDecisionTime && character.isFitForCriticalWork())
            {
                human.clearTimeSinceRageDecision();
                Character victim = findVictim(character);
                if (null != victim)
                {
                    return goTarget(character, new Target(victim, AiRuleAttack.getCombatRange(character)));
                }
            }
            return false;
        }

        private static Character findVictim(Character character)
        {
            Character victim = null;
            float victimDistance = AttackRadius * AttackRadius;
            foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
            {
                List<Character> colonists = Character.getSpecializationCharacters(specialization);
                if (null != colonists)
                {
                    for (int i = 0; i < colonists.Count; ++i)
                    {
                        Character colonist = colonists[i];
                        float distance = (colonist.getPosition() - character.getPosition()).sqrMagnitude;
                        if (distance < victimDistance && colonist.getLocation() == character.getLocation() && false == colonist.isKo())
                        {
                            victim = colonist;
                            victimDistance = distance;
                        }
                    }
                }
            }
            return victim;
        }
    }
}
