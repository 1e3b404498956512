namespace Planetbase
{
    public class AiRuleConsume : AiTargetRule
    {
        public AiRuleConsume()
        {
        }

        /// <summary>
        /// At a component where the carried resource is consumed (a table for a meal, for
        /// example), the character eats or drinks it there.
        /// </summary>
        public override bool update(Character character)
        {
            ConstructionComponent component = character.getTargetComponent();
            Resource resource = character.getLoadedResource();
            if (component != null && resource != null && component.isOperational() && component.getComponentType().getConsumedResource() == resource.getResourceType())
            {
                Interaction.create<InteractionConsumeResource>(character, component);
                return true;
            }
            return false;
        }
    }
}
