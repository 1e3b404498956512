/*
 * Kinds of signs covering needs, states and priority; Count equals the fourteen members above.
 */
namespace Planetbase
{
	public enum SignType
	{
		Morale = 0,
		Power = 1,
		Oxygen = 2,
		Sleep = 3,
		Water = 4,
		Food = 5,
		Health = 6,
		Condition = 7,
		Disabled = 8,
		Locked = 9,
		HumanCondition = 10,
		Unoperated = 11,
		HighPriority = 12,
		Unknown = 13,
		Count = 14
	}
}
