namespace Planetbase
{
    public class AiRuleGoBackToShip : AiRule
    {
        /// <summary>
        /// Seconds a visitor stays at least, and at most, before heading back.
        /// </summary>
        const float MinVisitTime = 120.0f;
        const float MaxVisitTime = 1200.0f;

        public AiRuleGoBackToShip()
        {
        }

        /// <summary>
        /// A visitor heads back to its landed ship, to the spot behind it where it was let out,
        /// once it has stayed a while and has no condition and no low need left; after the
        /// longest stay it goes back anyway, as the ship waits for every visitor.
        /// </summary>
        public override bool update(Character character)
        {
            Guest guest = character as Guest;
            if (null != guest && guest.isOwnedShipAvailable() && guest.getVisitTime() > MinVisitTime &&
                (guest.getVisitTime() > MaxVisitTime || (null == character.getCondition() && false == character.isLowStatus())))
            {
                VisitorShip ship = guest.getOwnedShip();
                Target target = new Target(ship, ship.getPosition() - ship.getDirection() * ship.getRadius());
                target.setRadius(1.0f);
                return goTarget(character, target);
            }
            return false;
        }
    }
}
