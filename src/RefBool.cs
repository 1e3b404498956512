namespace Planetbase
{
	/// <summary>
	/// A bool shared by reference, e.g. between a checkbox and the setting it changes.
	/// </summary>
	public class RefBool
	{
		private bool mValue;

		public RefBool (bool value)
		{
			mValue = value;
		}

		public bool get ()
		{
			return mValue;
		}

		public void set (bool value)
		{
			mValue = value;
		}
	}
}
