/*
 * Moves idle, empty-handed interior characters around. A move happens when wander time is due,
 * someone stands within 1 unit, or the nearest interior construction has no idle spot. The
 * character then walks to an idle spot there or to a spot in a random linked construction. With no
 * nearest character the rule does nothing.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleWanderInterior : AiRule
    {
        public AiRuleWanderInterior()
        {
        }

        public override bool update( Character character )
        {
            // Characters already doing something are never redirected by wandering.
            if (Character.State.Idle != character.getState())
                        return false;

            Location location = character.getLocation();
            if( Location.Interior == location && null == character.getLoadedResource() )
            {
                Construction currentConstruction = Construction.findNearestInteriorConstruction( character.getPosition() );
                if( null != currentConstruction )
                {
                    Character nearestCharacter = Character.findNearestCharacter( character );
                    if( null != nearestCharacter )
                    {
                        // A squared distance of 1 is a distance of 1 unit, so the tests against
                        // 1.0f work without a square root.
                        float distance = (nearestCharacter.getPosition() - character.getPosition()).sqrMagnitude;

                        Vector3 idlePosition;
                        bool hasIdlePosition = currentConstruction.getIdlePosition(out idlePosition);
                        if (character.isWanderTime() || // force wander time to try to move around
                            distance < 1.0f ||  // character is standing too close to somebody else
                            !hasIdlePosition ) // Nowhere to stand, trying to find space to stand on in a different construction
                        {
                            Target target = null;
                            // Integer Random.Range(0, 2) yields 0 or 1, an even chance of staying
                            // in the current construction when it has an idle spot. Otherwise a
                            // linked construction is tried.
                            if (true == hasIdlePosition && 0 == Random.Range(0, 2))
                            {
                                // Position on current construction
                                target = new Target(currentConstruction, idlePosition);
                            }
                            else
                            {
                                // Position on a linked construction
                                int linkCount = currentConstruction.getLinkCount();
                                // With no links the target stays null and the rule passes.
                                if (linkCount > 0)
                                {
                                    // The linked construction must be built, without ModuleType.FlagAirlock, and
                                    // in the interior before anyone is sent there.
                                    Construction randomConstruction = currentConstruction.getLink(Random.Range(0, linkCount));
                                    if (randomConstruction.isBuilt() && false == randomConstruction.hasFlag(ModuleType.FlagAirlock) && Location.Interior == randomConstruction.getLocation())
                                    {
                                        // A linked construction without an idle spot still offers
                                        // a random walkable position.
                                        if (randomConstruction.getIdlePosition(out idlePosition))
                                        {
                                            target = new Target(randomConstruction, idlePosition);
                                        }
                                        else
                                        {
                                            target = new Target(randomConstruction, randomConstruction.getRandomWalkablePosition());
                                        }
                                    }
                                }
                            }

                            if (null != target)
                            {
                                // The walk is skipped when the character found nearest the target
                                // position is within 1 unit of this one.
                                Character availableCharacter = Character.findNearestCharacter(character, target.getPosition());
                                if ((availableCharacter.getPosition() - character.getPosition()).sqrMagnitude > 1.0f) {
                                    character.startWalking(target);
                                    // Resetting the wander time after a move keeps the
                                    // forced-wander condition from firing again at once.
                                    character.resetWanderTime();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
