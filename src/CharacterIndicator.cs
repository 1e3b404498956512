/*
 * Character indicators; Count is 8, the number of real indicators above it.
 */
namespace Planetbase
{
	public enum CharacterIndicator
	{
		Health = 0,
		Nutrition = 1,
		Hydration = 2,
		Oxygen = 3,
		Sleep = 4,
		Morale = 5,
		Condition = 6,
		Integrity = 7,
		Count = 8
	}
}
