namespace Planetbase
{
    public class AiRuleEnterShip : AiTargetRule
    {
        public AiRuleEnterShip()
        {
        }

        /// <summary>
        /// A human that reached its own landed ship boards it and leaves the colony; the ship is
        /// told when the human is destroyed.
        /// </summary>
        public override bool update(Character character)
        {
            Human human = character as Human;
            if (human != null && human.isOwnedShipAvailable() && character.getTargetSelectable() == human.getOwnedShip())
            {
                character.onReturnToShip();
                return true;
            }
            return false;
        }
    }
}
