/*
 * Makes a character consume an untraded loaded resource when that resource's recovery indicator is
 * suboptimal. Indoors it goes to a consume component found for that type. Without one, resources
 * with flag 16 are consumed on the floor. Outside, it heads for the nearest airlock first.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoConsumeResource : AiRule
    {
        public AiRuleGoConsumeResource()
        {
        }
        
        public override bool update( Character character )
        {
            Resource loadedResource = character.getLoadedResource();
            if( null != loadedResource && false == loadedResource.isTraded() )
            {
                CharacterIndicator characterIndicator = loadedResource.getResourceType().getStatusRecovery();
                // CharacterIndicator.Count marks a resource type that recovers no indicator; such
                // resources are never consumed by this rule.
                if( CharacterIndicator.Count != characterIndicator && character.isStatusSuboptimal( characterIndicator ) )
                {
                    if( Location.Interior == character.getLocation() )
                    {
                        // The consume place must also be survivable for this character. Otherwise,
                        // and without flag 16, the rule passes.
                        ConstructionComponent consumeLocation = ConstructionComponent.findPlaceToConsume(character, loadedResource.getResourceType());
                        if( null != consumeLocation && consumeLocation.isSurvivable(character))
                        {
                            return goTarget( character, consumeLocation );
                        } else if( true == loadedResource.hasFlag( 16 ) )
                        {
                            // Check that nobody is too close bumping into each other
                            if( false == isFloorClear(character, loadedResource) ) {
                                // The floor is crowded and a step aside was started, so the update
                                // is claimed without creating the interaction.
                                return true;
                            }

                            Interaction.create<InteractionConsumeResourceFloor>( character, loadedResource );
                            return true;
                        }
                    } else {
                        // goToNearestAirlock may refuse a busy or unbreathable airlock, leaving
                        // the rule to pass.
                        return goToNearestAirlock( character );
                    }
                }
            }

            return false;
        }
    }
}
