using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// A list that is only allocated on the first add, so an unused field costs nothing. Being a
	/// struct, it works without being constructed; get returns null until then.
	/// </summary>
	public struct ListWrapper<T>
	{
		private List<T> mList;

		public List<T> get ()
		{
			return mList;
		}

		public bool contains (T item)
		{
			return mList != null && mList.Contains (item);
		}

		public void add (T item)
		{
			if (mList == null)
				mList = new List<T> ();
			mList.Add (item);
		}

		public void remove (T item)
		{
			if (mList != null)
				mList.Remove (item);
		}
	}
}
