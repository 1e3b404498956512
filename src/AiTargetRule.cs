namespace Planetbase
{
    /// <summary>
    /// Base class for the rules run when a character reaches the target it was walking to. They
    /// decide what the character does there: start an interaction, pick up or hand over a
    /// resource, or go idle.
    /// </summary>
    public abstract class AiTargetRule
    {
        protected AiTargetRule()
        {
        }

        /// <summary>
        /// Applies the rule to a character that has just reached its target, returning true if the
        /// rule handled it and other rules should not be applied. The target is still set, so
        /// getTarget and the typed target getters can be read.
        /// </summary>
        public abstract bool update(Character character);
    }
}
