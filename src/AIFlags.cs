namespace Planetbase
{
	/// <summary>
	/// Flags passed to path calculation and node queries. IgnoreActive lets inactive (disabled or
	/// blocked) nodes be used.
	/// </summary>
	public enum AIFlags
	{
		IgnoreActive = 1
	}
}
