/*
 * Handles characters whose oxygen is low. It first drops any load. An exterior character then
 * heads for the nearest airlock. An interior character walks to a random linked module that is
 * built, operational, survivable and walkable.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoInteriorLowOxygen : AiRule
    {
        public AiRuleGoInteriorLowOxygen()
        {
        }

        public override bool update(Character character)
        {
            if (character.isIndicatorLow(CharacterIndicator.Oxygen))
            {
                Resource loadedResource = character.getLoadedResource();
                // Dropping the load claims the update on its own; movement starts on a later
                // update.
                if (null != loadedResource)
                {
                    character.unloadResource( Resource.State.Idle );
                    return true;
                }
                if( Location.Exterior == character.getLocation() )
                {
                    return goToNearestAirlock( character );
                } else {
                    Module currentModule = Module.findClosest(character.getPosition());
                    if (null != currentModule)
                    {
                        int linkCount = currentModule.getLinkCount();
                        // The integer Random.Range excludes the upper bound, so 3 links give 0 to
                        // 2. With 0 links it returns 0, which is why linkCount is tested before
                        // getLink. An unbuilt link means no move this update.
                        int linkIndex = Random.Range(0, linkCount);
                        if (linkCount > 0 && currentModule.getLink(linkIndex).isBuilt())
                        {
                            Module randomModule = currentModule.getLinkedModule(linkIndex);
                            // The module must be operational, survivable and have ModuleType.FlagWalkable.
                            if (randomModule.isOperational() && randomModule.isSurvivable(character) && true == randomModule.hasFlag(ModuleType.FlagWalkable))
                            {
                                return goTarget(character, new Target(randomModule, randomModule.getRandomWalkablePosition()));
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
