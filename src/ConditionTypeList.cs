/*
 * Registers one instance of each of the five condition types, which Condition.deserialize searches
 * by saved type name.
 */
namespace Planetbase
{
    public class ConditionTypeList : TypeList<ConditionType, ConditionTypeList>
    {
        public ConditionTypeList()
        {
            add(new ConditionFlu());
            add(new ConditionTraumaInjuries());
            add(new ConditionMalnutrition());
            add(new ConditionRadiation());
            add(new ConditionCombatWounds());
        }
    }
}
