using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	/// <summary>
	/// The latest samples of one statistic, oldest first, at most backlog of them: adding to a
	/// full history drops the oldest sample.
	/// </summary>
	public class CountHistory
	{
		private string mName;
		private int mBacklog;
		private List<int> mValues = new List<int> ();

		public CountHistory (string name, int backlog)
		{
			mName = name;
			mBacklog = backlog;
		}

		public void add (int value)
		{
			mValues.Add (value);
			if (mValues.Count > mBacklog)
				mValues.RemoveAt (0);
		}

		/// <summary>
		/// The samples, oldest first, for the charts.
		/// </summary>
		public List<int> getValues ()
		{
			return mValues;
		}

		public int getBacklog ()
		{
			return mBacklog;
		}

		/// <summary>
		/// Change between the last two samples, 0 with fewer than two. For example, 12 after 15
		/// gives -3.
		/// </summary>
		public int getEvolution ()
		{
			int count = mValues.Count;
			return count < 2 ? 0 : mValues [count - 1] - mValues [count - 2];
		}

		/// <summary>
		/// The name is written as the node's type attribute, which StatsCollector reads back to
		/// find the history; each sample is a child "value" node.
		/// </summary>
		public void serialize (XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode (parent, name, mName);
			for (int i = 0; i < mValues.Count; ++i)
				Serialization.serializeInt (node, "value", mValues [i]);
		}

		public void deserialize (XmlNode node)
		{
			mValues = Serialization.deserializeIntList (node, "value");
			if (mValues.Count > mBacklog)
				mValues.RemoveRange (0, mValues.Count - mBacklog);
		}
	}
}
