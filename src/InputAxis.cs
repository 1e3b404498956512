/*
 * Joystick axis directions; each of five axes has a negative and a positive member.
 */
namespace Planetbase
{
	public enum InputAxis
	{
		None = 0,
		JoystickXNegative = 1,
		JoystickXPositive = 2,
		JoystickYNegative = 3,
		JoystickYPositive = 4,
		JoystickAxis3Negative = 5,
		JoystickAxis3Positive = 6,
		JoystickAxis4Negative = 7,
		JoystickAxis4Positive = 8,
		JoystickAxis5Negative = 9,
		JoystickAxis5Positive = 10,
		/// <summary>
		/// Count is 11: None plus the ten directions.
		/// </summary>
		Count = 11
	}
}
