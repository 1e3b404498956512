using UnityEngine;

namespace Planetbase
{
    public class AiRuleFleeIntruder : AiRule
    {
        /// <summary>
        /// Detected intruders closer than this make non-combatants run.
        /// </summary>
        const float FleeRadius = 15.0f;

        /// <summary>
        /// How far away from the intruder the character runs.
        /// </summary>
        const float FleeDistance = 10.0f;

        public AiRuleFleeIntruder()
        {
        }

        /// <summary>
        /// Characters whose specialization flees (everyone but guards, unless on red alert) run
        /// from the nearest detected intruder inside the base, to the navigation node nearest a
        /// point straight away from it. While this is the current rule the character counts as
        /// fleeing and runs with the escape animation.
        /// </summary>
        public override bool update(Character character)
        {
            if (Location.Interior == character.getLocation() && Singleton<SecurityManager>.getInstance().isSpecializationFleeing(character.getSpecialization()))
            {
                Guest intruder = Human.findNearestDetectedIntruder(character, int.MaxValue, FleeRadius);
                if (null != intruder)
                {
                    Vector3 awayDirection = character.getPosition() - intruder.getPosition();
                    awayDirection.y = 0.0f;
                    NavigationNode node = NavigationGraph.getInterior().findNearestNode(character.getPosition() + awayDirection.normalized * FleeDistance, 0);
                    if (null != node)
                    {
                        character.playFleeSound();
                        character.startWalking(new Target(node.getPosition(), Location.Interior));
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
