using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Nodes from start to end. A path handed to a character stays Calculating until the graph
	/// has searched it; Processing is the state of the search itself in AStar.
	/// </summary>
	public class NavigationPath
	{
		public enum Status
		{
			Complete,
			Partial,
			Blocked,
			Calculating,
			Processing
		}

		private List<NavigationNode> mNodes = new List<NavigationNode> ();
		private Status mStatus = Status.Calculating;

		public List<NavigationNode> getNodes ()
		{
			return mNodes;
		}

		public NavigationNode getFirstNode ()
		{
			return mNodes [0];
		}

		public bool anyNodes ()
		{
			return mNodes.Count > 0;
		}

		public void addNodeFront (NavigationNode node)
		{
			mNodes.Insert (0, node);
		}

		/// <summary>
		/// Removes the first node, once the walker has reached it.
		/// </summary>
		public void popNode ()
		{
			mNodes.RemoveAt (0);
		}

		public Status getStatus ()
		{
			return mStatus;
		}

		public void setStatus (Status status)
		{
			mStatus = status;
		}

		/// <summary>
		/// Partial paths end at the node nearest to the goal that the search reached.
		/// </summary>
		public bool isPartial ()
		{
			return mStatus == Status.Partial;
		}
	}
}
