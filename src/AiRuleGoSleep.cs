/*
 * Sends an empty-handed, sleepy character to a free sleeping component. Failing that, if it is
 * indoors and its sleep is very low, it sleeps on the floor once the floor is clear.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoSleep : AiRule
    {
        public AiRuleGoSleep()
        {
        }

        public override bool update( Character character )
        {
            if( false == character.isLoaded() ) {
                bool isDay = Singleton<EnvironmentManager>.getInstance().isDay();
                // Indoors the threshold is Suboptimal by day and Low at night. Outside it is
                // always Low, and a specialization on alert lowers it to VeryLow anywhere.
                IndicatorLevel indicatorLevel = isDay ? IndicatorLevel.Suboptimal : IndicatorLevel.Low;
                if (Location.Exterior == character.getLocation())
                {
                    indicatorLevel = IndicatorLevel.Low;
                }
                if (Singleton<SecurityManager>.getInstance().isSpecializationOnAlert(character.getSpecialization()))
                {
                    indicatorLevel = IndicatorLevel.VeryLow;
                }

                if (character.isIndicatorLessOrEqual(CharacterIndicator.Sleep, indicatorLevel))
                {
                    ConstructionComponent sleepingBag = null;
                    if (null == sleepingBag)
                    {
                        // Free component matching ComponentType.FlagSleeper is searched for.
                        sleepingBag = ConstructionComponent.findFree( character, ComponentType.FlagSleeper );
                    }
                    if( null != sleepingBag ) {
                        // A transition point with index -1 gives the approach pose when present;
                        // otherwise the bare component target is used.
                        Transform anchorTransform = sleepingBag.getTransitionPoint( -1 );
                        if( null != anchorTransform ) {
                            return goTarget( character, new Target( sleepingBag, anchorTransform.position, anchorTransform.rotation ) );
                        } else {
                            return goTarget( character, new Target( sleepingBag ) );
                        }
                    }
                    // Reached only when no free sleeper component was found; an exterior or less
                    // tired character lets the rule pass.
                    if( Location.Interior == character.getLocation() && character.isStatusVeryLow(CharacterIndicator.Sleep))
                    {
                        // Check that nobody is too close bumping into each other
                        if( false == isFloorClear(character, null) ) {
                            return true;
                        }

                        Interaction.create<InteractionSleepFloor>( character, null );
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
