using System;

namespace DigitalRuby.ThunderAndLightning
{
	/// <summary>
	/// Serializable pair of integer bounds; nothing here enforces Minimum not exceeding Maximum.
	/// </summary>
	[Serializable]
	public struct RangeOfIntegers
	{
		public int Minimum;

		public int Maximum;
	}
}
