namespace Planetbase
{
	/// <summary>
	/// Casting to int gives 16, 20, 23, 27 or 35. Zero matches no member.
	/// </summary>
	public enum FontSize
	{
		VerySmall = 16,
		Normal = 20,
		Large = 23,
		VeryLarge = 27,
		Huge = 35
	}
}
