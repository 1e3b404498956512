/*
 * Sends an empty-handed character to a free hydrating component when hydration falls to the
 * configured threshold.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoDrink : AiRule
    {
        /// <summary>
        /// Hydration threshold set at construction; it is the only per-instance state.
        /// </summary>
        IndicatorLevel mLevelThreshold;

        public AiRuleGoDrink(IndicatorLevel levelThreshold)
        {
            mLevelThreshold = levelThreshold;
        }

        public override bool update(Character character)
        {
            if (false == character.isLoaded() )
            {
                IndicatorLevel modifiedHydrationLevel = mLevelThreshold;
                if (IndicatorLevel.Suboptimal == mLevelThreshold && Location.Exterior == character.getLocation())
                {
                    // always drink at low hydration when outside, to stop them collapsing
                    modifiedHydrationLevel = IndicatorLevel.Low;
                }
                if( character.isIndicatorLessOrEqual( CharacterIndicator.Hydration, modifiedHydrationLevel ) )
                {
                    ConstructionComponent drinkingTap = ConstructionComponent.findFree(character, ComponentType.FlagHydrating);
                    // With no ordinary free tap, a very thirsty character searches again with the
                    // extra argument true. Otherwise the rule passes.
                    if (null == drinkingTap)
                    {
                        bool isVeryThirsty = character.isIndicatorLessOrEqual(CharacterIndicator.Hydration, IndicatorLevel.VeryLow);
                        if (isVeryThirsty)
                        {
                            drinkingTap = ConstructionComponent.findFree(character, ComponentType.FlagHydrating, true);
                        }
                    }
                    if( null != drinkingTap ) {
                        return goTarget( character, drinkingTap );
                    }
                }
            }
            return false;
        }
    }
}
