namespace Planetbase
{
    public class AiRuleGoRestore : AiRule
    {
        public AiRuleGoRestore()
        {
        }

        /// <summary>
        /// Healers go to the nearest character waiting for their specialization (medics to
        /// patients in sick bay beds, constructors to worn bots). Without the resource the
        /// restore takes, they first fetch one near the patient, who stays reserved meanwhile.
        /// </summary>
        public override bool update(Character character)
        {
            if (character.isFitForWork())
            {
                Character patient = Character.findRestoreable(character);
                if (null != patient)
                {
                    ResourceType resourceType = patient.getRestoringResource();
                    if (null == resourceType || character.isCarrying(resourceType))
                    {
                        return goTarget(character, new Target(patient, 1.0f));
                    }
                    if (false == character.isLoaded())
                    {
                        return goGetResource(character, patient.getPosition(), patient.getLocation(), resourceType, patient);
                    }
                }
            }
            return false;
        }
    }
}
