namespace Planetbase
{
    public class AiRulePickUpResource : AiTargetRule
    {
        public AiRulePickUpResource()
        {
        }

        /// <summary>
        /// An empty-handed character takes the resource it walked to (out of its storage slot or
        /// container, if any) and goes idle; the idle rules then decide where it goes, as the
        /// destination queued with the walk only reserved it.
        /// </summary>
        public override bool update(Character character)
        {
            Resource resource = character.getTargetResource();
            if (resource != null && false == character.isLoaded())
            {
                character.loadResource(resource);
                character.setIdle();
                return true;
            }
            return false;
        }
    }
}
