namespace Planetbase
{
    public class AiRuleOperate : AiTargetRule
    {
        public AiRuleOperate()
        {
        }

        /// <summary>
        /// An empty-handed character operates a component that needs an operator of its
        /// specialization, while it is operational and has a free place.
        /// </summary>
        public override bool update(Character character)
        {
            ConstructionComponent component = character.getTargetComponent();
            if (component != null && false == character.isLoaded() && component.hasFlag(ComponentType.FlagRequiresOperator) &&
                component.getComponentType().getOperatorSpecialization() == character.getSpecialization() &&
                component.isOperational() && component.getInteractionCount() < component.getMaxUsers())
            {
                Interaction.create<InteractionOperate>(character, component);
                return true;
            }
            return false;
        }
    }
}
