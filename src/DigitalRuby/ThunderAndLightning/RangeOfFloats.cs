using System;

namespace DigitalRuby.ThunderAndLightning
{
	/// <summary>
	/// Serializable pair of float bounds; nothing here enforces Minimum not exceeding Maximum.
	/// </summary>
	[Serializable]
	public struct RangeOfFloats
	{
		public float Minimum;

		public float Maximum;
	}
}
