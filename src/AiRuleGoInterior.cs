/*
 * Sends an idle exterior character toward the nearest airlock; busy or interior characters are
 * left alone.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoInterior : AiRule
    {
        public AiRuleGoInterior()
        {
        }

        public override bool update( Character character )
        {
            if (Character.State.Idle != character.getState())
                        return false;
            if (Location.Exterior == character.getLocation())
            {
                return goToNearestAirlock( character );
            }

            return false;
        }
    }
}
