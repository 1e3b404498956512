/*
 * Sends a carrier to pick up a resource marked for trade while going outside is allowed and a
 * merchant ship is present. The ship is queued as the destination.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoLoadResourcesToTrade : AiRule
    {
        public AiRuleGoLoadResourcesToTrade()
        {
        }
        
        public override bool update( Character character )
        {
            if (hasCarryPriority(character) && canWork( character ) && Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed() && null != Ship.getFirstOfType<MerchantShip>())
            {
                Resource tradeResource = Resource.findTraded( character );
                if( null != tradeResource )
                {
                    // The trader id on the resource selects the ship; a missing ship means the
                    // rule passes.
                    Ship tradingWithShip = Ship.find( tradeResource.getTraderId() );
                    if( null != tradingWithShip )
                    {
                        // Each airlock adds two pickers to a base of 3, so two airlocks allow 7
                        // characters targeting the ship. A null module list counts as no airlocks.
                        int maximumResourvePickers = 3 + (Module.getCategoryModules(Module.Category.Airlock)?.Count ?? 0) * 2;
                        if (tradingWithShip.getTargeterCount() < maximumResourvePickers)
                        {
                            return goTarget(character, tradeResource, tradingWithShip );
                        }
                    }
                }
            }

            return false;
        }
    }
}
