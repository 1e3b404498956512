/*
 * Only empty-handed characters are sent; with no free component, the rule passes.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoRelax : AiRule
    {
        /// <summary>
        /// Morale threshold set at construction.
        /// </summary>
        IndicatorLevel mIndicatorLevel;

        public AiRuleGoRelax(IndicatorLevel indicatorLevel)
        {
            mIndicatorLevel = indicatorLevel;
        }

        /// <summary>
        /// Goes to a free component matching ComponentType.FlagRelaxing when morale is at or below the configured
        /// level.
        /// </summary>
        public override bool update(Character character)
        {
            if( false == character.isLoaded() )
            {
                if( character.isIndicatorLessOrEqual( CharacterIndicator.Morale, mIndicatorLevel ) )
                {
                    ConstructionComponent relaxSpot = null;
                    if( null == relaxSpot ) {
                        relaxSpot = ConstructionComponent.findFree( character, ComponentType.FlagRelaxing );
                    }
                    if( null != relaxSpot )
                    {
                        return goTarget( character, relaxSpot );
                    }
                }
            }

            return false;
        }
    }
}
