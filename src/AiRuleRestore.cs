namespace Planetbase
{
    public class AiRuleRestore : AiTargetRule
    {
        public AiRuleRestore()
        {
        }

        /// <summary>
        /// A healer that reached a character needing it (a patient in a sick bay bed, a worn bot)
        /// restores it, provided it carries the resource that takes, if any.
        /// </summary>
        public override bool update(Character character)
        {
            Character patient = character.getTargetCharacter();
            if (patient != null && patient.needsRestoring() && patient.getRestorerSpecialization() == character.getSpecialization())
            {
                ResourceType resourceType = patient.getRestoringResource();
                if (null == resourceType || character.isCarrying(resourceType))
                {
                    Interaction.create<InteractionRestore>(character, patient);
                    return true;
                }
            }
            return false;
        }
    }
}
