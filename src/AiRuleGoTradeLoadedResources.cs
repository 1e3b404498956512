/*
 * Takes a resource marked for trade to the ship named by its trader id, while going outside is
 * allowed and the character is fit for work.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoTradeLoadedResources : AiRule
    {
        public AiRuleGoTradeLoadedResources()
        {
        }

        public override bool update(Character character)
        {
            if (Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed() && character.isFitForWork())
            {
                Resource loadedResource = character.getLoadedResource();
                if (null != loadedResource && loadedResource.isTraded())
                {
                    // The as cast yields null for a ship that is not a MerchantShip, and the rule
                    // then passes.
                    MerchantShip merchantShip = Ship.find(loadedResource.getTraderId()) as MerchantShip;
                    if (null != merchantShip)
                    {
                        return goTarget( character, new Target( merchantShip, merchantShip.getPosition() - merchantShip.getDirection() * merchantShip.getRadius() ) );    // Wait on opposite side of ship
                    }
                }
            }

            return false;
        }
    }
}
