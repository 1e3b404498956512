/*
 * Lets a character consume the resource they carry, restoring status over the resource's
 * consumption time. InteractionResource is an empty abstract base under Interaction.
 * InteractionConsumeResourceFloor puts the resource in the character's hand in postInit. Each
 * update then turns the frame time into a share of the resource's recovery until status is
 * restored or the time runs out, and destroys the resource at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    /**
     * Superclass for interactions involving a resource
     */
    public abstract class InteractionResource : Interaction
    {
        /**
         * Constructor
         */
        protected InteractionResource()
        {
        }
    }

    /**
     * Consume a resource on the floor
     */
    public class InteractionConsumeResourceFloor : InteractionResource
    {
        /**
         * Constructor
         */
        public InteractionConsumeResourceFloor()
        {
        }

        /**
         * From Interaction
         */
        protected override void postInit()
        {
            base.postInit();

            // Make sure food is in the character's hands
            // This will generally be the case unless character planned to store it somewhere
            Resource resource = mCharacter.getLoadedResource();
            Transform anchorPoint = mCharacter.getAnchorPoint();

            // Without an anchor point the resource stays where it is; with one it is unpacked at
            // the anchor and parented to it, so it follows the character's hand.
            if (anchorPoint != null)
            {
                resource.unpack(anchorPoint.position, anchorPoint.rotation);
                resource.getGameObject().transform.parent = anchorPoint;
            }
        }

        /**
         * From Interaction
         */
        public override bool update(float timeStep)
        {
            if (base.update(timeStep))
            {
                return true;
            }

            // Fetched again every frame; a missing or destroyed resource ends the interaction.
            Resource resource = mCharacter.getLoadedResource();

            if (resource != null)
            {
                // Something destroyed the resource we are loading (maybe someone force ejected it?)
                if (resource.isDestroyed())
                {
                    return true;
                }
                else
                {
                    ResourceType resourceType = resource.getResourceType();

                    if (resourceType.getStatusRecoveryAmount() > 0.0f)
                    {
                        // Spreads recovery over the consumption time: with recovery 2, consumption
                        // time 10 and timeStep 0.1, timePercentage is 0.02 and morale decays by
                        // 0.005 that frame.
                        float timePercentage = (timeStep * resourceType.getStatusRecoveryAmount()) / resourceType.getConsumptionTime();
                        mCharacter.decayIndicator(CharacterIndicator.Morale, timePercentage * 0.25f);
                    
                        // Ends on whichever comes first, restoreStatus reporting done or elapsed
                        // time passing the consumption time. With a recovery amount of zero or
                        // less neither check runs, so only base.update or a lost resource ends the
                        // interaction.
                        if (mCharacter.restoreStatus(resourceType.getStatusRecovery(), timePercentage) || mTime > resourceType.getConsumptionTime())
                        {
                            // Improve mood based on meal enjoyment
                            ResourceSubtype resourceSubtype = mCharacter.getLoadedResource().getSubtype();

                            if (ResourceType.isMealSubtype(resourceSubtype))
                            {
                                mCharacter.onMealEaten(resourceSubtype);
                            }
                            
                            mCharacter.destroyResource();
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Hmm, we didn't find a resource
                return true;
            }
            
            return false;
        }

        /**
         * From Interaction
         */
        public override string getDescription()
        {
            string description = base.getDescription();
            Resource resource = mCharacter.getLoadedResource();

            if (resource != null)
            {
                description += StringList.get("consuming", resource.getName());
            }

            return description;
        }

        /**
         * From Interaction
         */
        public override List<CharacterAnimation> getCharacterAnimations(Character character)
        {
            List<CharacterAnimation> characterAnimations = new List<CharacterAnimation>();

            Resource resource = character.getLoadedResource();

            // Only MealInstance gets the eating animation with a fork prop; any other resource, or
            // none, plays the drinking animation.
            if (resource != null && resource.getResourceType() == ResourceTypeList.MealInstance)
            {
                characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.EatFloor, CharacterProp.Fork, CharacterProp.Count));
            }
            else // Assume drink for now
            {
                characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.DrinkFloor, 1.0f));
            }

            return characterAnimations;
        }

        /**
         * From Interaction
         */
        public override bool isRestoreStatusInteraction()
        {
            return true;
        }
    }
}
