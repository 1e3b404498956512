namespace Planetbase
{
    public class AiRuleRepair : AiTargetRule
    {
        public AiRuleRepair()
        {
        }

        /// <summary>
        /// Repairs a built buildable that is damaged for this character's specialization, when
        /// carrying the resource its repair needs, or when none is needed. An extremely damaged
        /// construction (the emergency repair) is patched up empty-handed too.
        /// </summary>
        public override bool update(Character character)
        {
            Buildable buildable = character.getTargetSelectable() as Buildable;
            if (buildable != null && buildable.isBuilt() && buildable.isDamaged(character.getSpecialization()))
            {
                ResourceType repairResource = buildable.getRepairResource();
                Construction construction = buildable as Construction;
                if (null == repairResource || character.isCarrying(repairResource) || (false == character.isLoaded() && null != construction && construction.isExtremelyDamaged()))
                {
                    Interaction.create<InteractionRepairBuildable>(character, buildable);
                    return true;
                }
            }
            return false;
        }
    }
}
