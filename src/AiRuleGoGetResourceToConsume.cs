/*
 * Fetches a resource of type T when the tracked indicator is at or below the threshold. It only
 * runs while the character is empty-handed and its oxygen is not low.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoGetResourceToConsume<T> : AiRule
    {
        IndicatorLevel mLevelThreshold;
        CharacterIndicator mIndicator;

        public AiRuleGoGetResourceToConsume(CharacterIndicator indicator, IndicatorLevel levelThreshold)
        {
            mIndicator = indicator;
            mLevelThreshold = levelThreshold;
        }
        
        public override bool update(Character character)
        {
            // Low oxygen is left to the oxygen rule, so characters are not sent on a fetch while
            // suffocating.
            if( false == character.isLoaded() && false == character.isIndicatorLow(CharacterIndicator.Oxygen) && character.isIndicatorLessOrEqual( mIndicator, mLevelThreshold ) )
            {
                Location characterLocation = character.getLocation();
                // Outside, the fetch only happens if an operational airlock exists; otherwise
                // false keeps the character from searching outside.
                if (Location.Exterior == characterLocation)
                {
                    // Should have enough time to walk to the farm
                    Module airlock = Module.findOperational(character, ModuleType.FlagAirlock, int.MaxValue);
                    if (null == airlock)
                    {
                        return false;   // If no farm, don't look for food otherwise character will just starve outside
                    }
                }
                ResourceType resourceType = TypeList<ResourceType, ResourceTypeList>.find<T>();
                // Only Meal searches can be emergencies, and only when nutrition is at or below
                // VeryLow.
                bool emergency = resourceType is Meal && character.isIndicatorLessOrEqual(CharacterIndicator.Nutrition, IndicatorLevel.VeryLow);
                return goGetResource( character, character.getPosition(), character.getLocation(), resourceType, null, emergency);
            }

            return false;
        }
    }
}
