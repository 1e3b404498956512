namespace Planetbase
{
	/// <summary>
	/// Pairs an airlock module with a distance as a read-only value type.
	/// </summary>
	public struct AirlockDistance
	{
		private Module mAirlock;
		private float mDistance;

		public AirlockDistance (Module airlock, float distance)
		{
			mAirlock = airlock;
			mDistance = distance;
		}

		public Module getAirlock ()
		{
			return mAirlock;
		}

		public float getDistance ()
		{
			return mDistance;
		}
	}
}
