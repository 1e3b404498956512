namespace Planetbase
{
    public class AiRuleMine : AiTargetRule
    {
        public AiRuleMine()
        {
        }

        /// <summary>
        /// A miner that reached an operational mine works in it; the mine produces ore while
        /// worked.
        /// </summary>
        public override bool update(Character character)
        {
            Module mine = character.getTargetSelectable() as Module;
            if (mine != null && mine.hasFlag(ModuleType.FlagMine) && character.hasFlag(Specialization.FlagMiner) && mine.isOperational() && false == character.isLoaded())
            {
                Interaction.create<InteractionWork>(character, mine);
                return true;
            }
            return false;
        }
    }
}
