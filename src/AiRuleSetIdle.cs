namespace Planetbase
{
    public class AiRuleSetIdle : AiTargetRule
    {
        public AiRuleSetIdle()
        {
        }

        /// <summary>
        /// Fallback that always applies, so it goes last: the character stops where it is and the
        /// idle rules choose what to do next.
        /// </summary>
        public override bool update(Character character)
        {
            character.setIdle();
            return true;
        }
    }
}
