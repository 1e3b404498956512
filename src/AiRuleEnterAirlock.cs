namespace Planetbase
{
    public class AiRuleEnterAirlock : AiTargetRule
    {
        public AiRuleEnterAirlock()
        {
        }

        /// <summary>
        /// Starts the crossing when the target is the door of an operational airlock on the
        /// character's side: the entry point from inside, the exit point from outside (the points
        /// AiRule.getAirlockTarget aims at). Other trips to an airlock, such as repairs, do not
        /// match that point and are left to the other rules.
        /// </summary>
        public override bool update(Character character)
        {
            Module airlock = character.getTargetSelectable() as Module;
            if (airlock != null && airlock.hasFlag(ModuleType.FlagAirlock) && airlock.isOperational())
            {
                bool interior = Location.Interior == character.getLocation();
                // A squared distance; 0.01 is 0.1 units.
                if ((character.getTargetPosition() - airlock.getPoint(interior ? "entry_point" : "exit_point").position).sqrMagnitude < 0.01f)
                {
                    if (interior)
                    {
                        Interaction.create<InteractionAirlockExit>(character, airlock);
                    }
                    else
                    {
                        Interaction.create<InteractionAirlockEnter>(character, airlock);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
