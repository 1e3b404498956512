/*
 * Sends a builder-specialized character that is fit for critical work and has build priority to an
 * interior construction found as extremely damaged.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoEmergencyRepair : AiRule
    {
        public AiRuleGoEmergencyRepair()
        {
        }

        public override bool update( Character character )
        {
            // Aims for the floor position at the repair radius. Target.FlagIgnoreLocks is set only when the
            // character is inside.
            if( character.getSpecialization().hasFlag(Specialization.FlagBuilder) && true == character.isFitForCriticalWork() && hasBuildPriority( character ) )
            {
                // The target is assembled before the load check below.
                Construction brokenBuildable = Construction.findExtremelyDamagedInterior( character );
                if( null != brokenBuildable )
                {
                    Target target = new Target( brokenBuildable );
                    if( Location.Interior == character.getLocation() ) {
                        target.setFlag(Target.FlagIgnoreLocks);
                    }
                    target.setRadius( brokenBuildable.getRepairRadius() );
                    target.setPosition(brokenBuildable.getFloorPosition());
                    // A loaded character falls through to false even though a broken construction
                    // was found.
                    if( false == character.isLoaded() ) {
                        return goTarget( character, target );
                    }
                }
            }

            return false;
        }
    }
}
