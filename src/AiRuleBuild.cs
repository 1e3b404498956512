namespace Planetbase
{
    public class AiRuleBuild : AiTargetRule
    {
        public AiRuleBuild()
        {
        }

        /// <summary>
        /// An empty-handed builder starts building a construction or component whose materials
        /// are all delivered and that nobody has started yet.
        /// </summary>
        public override bool update(Character character)
        {
            Buildable buildable = character.getTargetSelectable() as Buildable;
            if (buildable != null && buildable.isAwaitingBuilder() && character.hasFlag(Specialization.FlagBuilder) && false == character.isLoaded())
            {
                Interaction.create<InteractionBuild>(character, buildable);
                return true;
            }
            return false;
        }
    }
}
