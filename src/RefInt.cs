namespace Planetbase
{
	/// <summary>
	/// An int shared by reference, e.g. between an amount selector and the limit it changes.
	/// </summary>
	public class RefInt
	{
		private int mValue;

		public RefInt (int value)
		{
			mValue = value;
		}

		public int get ()
		{
			return mValue;
		}

		public void set (int value)
		{
			mValue = value;
		}
	}
}
