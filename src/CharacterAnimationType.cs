/*
 * Names every character animation, grouped into idle, movement, work, eating and drinking,
 * sleeping, sitting, transitions and combat.
 */
namespace Planetbase
{
	public enum CharacterAnimationType
	{
		Idle = 0,
		/// <summary>
		/// Idle, walk and carry animations come in plain and Tired variants.
		/// </summary>
		IdleTired = 1,
		IdleCarryLight = 2,
		IdleCarryLightTired = 3,
		IdleCarryHeavy = 4,
		Walk = 5,
		WalkTired = 6,
		WalkSandstorm = 7,
		CarryLight = 8,
		CarryLightTired = 9,
		CarryHeavy = 10,
		Run = 11,
		RunEscape = 12,
		Build = 13,
		WorkSeated = 14,
		WorkStanding = 15,
		WorkPadHigh = 16,
		WorkPadLow = 17,
		WorkRepair = 18,
		WorkBotWorkshop = 19,
		TakeNotes = 20,
		UseFountain = 21,
		EatSeated = 22,
		EatFloor = 23,
		DrinkSeated = 24,
		DrinkStanding = 25,
		DrinkFloor = 26,
		LieDown = 27,
		Sleep = 28,
		SleepFloor = 29,
		SitIdle = 30,
		Watch = 31,
		Pull = 32,
		Heal = 33,
		BeingRepaired = 34,
		LieDownIn = 35,
		LieDownOut = 36,
		LieDownSleep = 37,
		ClimbBunk = 38,
		WakeupBed = 39,
		WakeupBunk = 40,
		Sit = 41,
		StandUp = 42,
		SleepFloorLieDown = 43,
		SleepFloorWakeup = 44,
		Fight = 45,
		Shoot = 46,
		Hit = 47,
		Die = 48,
		DieSlow = 49,
		/// <summary>
		/// Count equals the number of animations above it, so real values run from 0 to 49.
		/// </summary>
		Count = 50
	}
}
