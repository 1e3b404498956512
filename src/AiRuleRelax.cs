namespace Planetbase
{
    /// <summary>
    /// Uses the relaxing component that AiRuleGoRelax walked to.
    /// </summary>
    public class AiRuleRelax : AiRuleUseComponent
    {
        public AiRuleRelax() : base(ComponentType.FlagRelaxing)
        {
        }
    }
}
