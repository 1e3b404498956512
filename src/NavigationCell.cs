using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Holds the nodes of one cell; getNodes returns the live list, and remove drops only the first
	/// match.
	/// </summary>
	public class NavigationCell
	{
		private List<NavigationNode> mNodes = new List<NavigationNode> ();

		public void addNode (NavigationNode node)
		{
			mNodes.Add (node);
		}

		public List<NavigationNode> getNodes ()
		{
			return mNodes;
		}

		public void remove (NavigationNode node)
		{
			mNodes.Remove (node);
		}

		public void clear ()
		{
			mNodes.Clear ();
		}
	}
}
