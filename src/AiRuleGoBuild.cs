/*
 * Sends a builder-flagged character that may build and has build priority to a construction
 * awaiting a builder, or else to a component awaiting one.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoBuild : AiRule
    {
        public AiRuleGoBuild()
        {
        }
        
        /// <summary>
        /// Needs canBuild, build priority and the character's Specialization.FlagBuilder. Constructions waiting for a builder
        /// are served before components.
        /// </summary>
        public override bool update( Character character )
        {
            if( canBuild( character ) && hasBuildPriority( character ) && character.hasFlag( Specialization.FlagBuilder ) )
            {
                Buildable constructionTarget = Construction.findAwaitingBuilder(character);
                if( null == constructionTarget )
                {
                    constructionTarget = ConstructionComponent.findAwaitingBuilder(character);
                }
                if( null != constructionTarget )
                {
                    Singleton<DebugManager>.getInstance().logAi(character, "Going to build");
                    // Go build
                    Target target = new Target(constructionTarget);
                    // Half a unit is added to the buildable's radius for the arrival distance.
                    target.setRadius(constructionTarget.getRadius() + 0.5f);
                    // The build location is passed as the override, so airlock routing follows
                    // where the work happens rather than the target's own location.
                    return goTarget( character, target, null, constructionTarget.getBuildLocation() );
                }
            }

            return false;
        }
    }
}
