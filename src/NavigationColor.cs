using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Wraps an index, where -1 means invalid.
	/// </summary>
	public class NavigationColor
	{
		public const int InvalidIndex = -1;
		private int mIndex = InvalidIndex;

		public NavigationColor (int index)
		{
			mIndex = index;
		}

		public int getIndex ()
		{
			return mIndex;
		}

		public bool isValid ()
		{
			return mIndex != InvalidIndex;
		}

		public void invalidate ()
		{
			mIndex = InvalidIndex;
		}
	}

	/// <summary>
	/// Hands out colors numbered by list position. invalidateAll sets each issued color to invalid
	/// before clearing, so held references report not valid and numbering restarts at 0.
	/// </summary>
	public class NavigationColorList
	{
		private List<NavigationColor> mNavigationColors = new List<NavigationColor> ();

		public void invalidateAll ()
		{
			for (int navigationColorIndex = 0; navigationColorIndex < mNavigationColors.Count; ++navigationColorIndex)
				mNavigationColors [navigationColorIndex].invalidate ();
			mNavigationColors.Clear ();
		}

		public NavigationColor addColor ()
		{
			var navigationColor = new NavigationColor (mNavigationColors.Count);
			mNavigationColors.Add (navigationColor);
			return navigationColor;
		}
	}
}
