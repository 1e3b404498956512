namespace Planetbase
{
	/// <summary>
	/// A specialization with how many characters of it to create, as in a planet's or a
	/// challenge's starting crew.
	/// </summary>
	public class SpecializationCount
	{
		private Specialization mSpecialization;
		private int mCount;

		public SpecializationCount(Specialization specialization, int count)
		{
			mSpecialization = specialization;
			mCount = count;
		}

		public Specialization getSpecialization()
		{
			return mSpecialization;
		}

		public int getCount()
		{
			return mCount;
		}
	}
}
