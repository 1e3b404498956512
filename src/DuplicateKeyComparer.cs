using System;
using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Never reports two keys as equal, so a SortedList accepts duplicate keys. Lookups and
	/// removals by key do not work with it.
	/// </summary>
	public class DuplicateKeyComparer<T> : IComparer<T> where T : IComparable
	{
		public int Compare (T x, T y)
		{
			int result = x.CompareTo (y);
			return result == 0 ? 1 : result;
		}
	}
}
