namespace Planetbase
{
    public class AiRuleUseComponent : AiTargetRule
    {
        int mFlags;

        /// <summary>
        /// flags are ComponentType flags; a component with any of them is used.
        /// </summary>
        public AiRuleUseComponent(int flags)
        {
            mFlags = flags;
        }

        /// <summary>
        /// An empty-handed character uses an operational component with a free place to restore
        /// its indicators (sleeping, drinking, relaxing, bot repair). A healing component keeps the
        /// character until healed instead.
        /// </summary>
        public override bool update(Character character)
        {
            ConstructionComponent component = character.getTargetComponent();
            if (component != null && false == character.isLoaded() && component.hasFlag(mFlags) && component.isOperational() && component.getInteractionCount() < component.getMaxUsers())
            {
                if (component.hasFlag(ComponentType.FlagHeal))
                {
                    Interaction.create<InteractionWaitForHealing>(character, component);
                }
                else
                {
                    Interaction.create<InteractionComponentRestore>(character, component);
                }
                return true;
            }
            return false;
        }
    }
}
