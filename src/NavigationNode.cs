using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// A point of a navigation graph with its outgoing links. It is active while enabled and not
	/// covered by any blocker. Colour and airlock distances are filled in by the graph's cache.
	/// </summary>
	public class NavigationNode
	{
		private static readonly NavigationNode[] NoLinks = new NavigationNode[0];

		private Vector3 mPosition;
		private NavigationNode[] mLinks = NoLinks;
		private bool mEnabled = true;
		private int mBlockerCount;
		private object mTag;
		private AStarData mAStarData;
		private NavigationColor mColor;
		private List<AirlockDistance> mAirlockDistances;

		public NavigationNode (Vector3 position)
		{
			mPosition = position;
		}

		public Vector3 getPosition ()
		{
			return mPosition;
		}

		public void setPosition (Vector3 position)
		{
			mPosition = position;
		}

		/// <summary>
		/// Links both ways.
		/// </summary>
		public static void link (NavigationNode nodeA, NavigationNode nodeB)
		{
			linkOneWay (nodeA, nodeB);
			linkOneWay (nodeB, nodeA);
		}

		/// <summary>
		/// Only nodeA gets a link, so walkers can go from nodeA to nodeB but not back. A link that
		/// already exists is not added twice.
		/// </summary>
		public static void linkOneWay (NavigationNode nodeA, NavigationNode nodeB)
		{
			if (Array.IndexOf (nodeA.mLinks, nodeB) < 0)
			{
				Array.Resize (ref nodeA.mLinks, nodeA.mLinks.Length + 1);
				nodeA.mLinks [nodeA.mLinks.Length - 1] = nodeB;
			}
		}

		public void removeLink (NavigationNode node)
		{
			int index = Array.IndexOf (mLinks, node);
			if (index >= 0)
			{
				NavigationNode[] links = new NavigationNode[mLinks.Length - 1];
				Array.Copy (mLinks, 0, links, 0, index);
				Array.Copy (mLinks, index + 1, links, index, links.Length - index);
				mLinks = links;
			}
		}

		public void clearLinks ()
		{
			mLinks = NoLinks;
		}

		/// <summary>
		/// Never null; a node without links returns an empty array.
		/// </summary>
		public NavigationNode[] getLinks ()
		{
			return mLinks;
		}

		public NavigationNode getLink (int index)
		{
			return mLinks [index];
		}

		public int getLinkCount ()
		{
			return mLinks.Length;
		}

		/// <summary>
		/// The graphs' colours change with it, so their caches are marked stale.
		/// </summary>
		public void setEnabled (bool enabled)
		{
			mEnabled = enabled;
			NavigationGraph.requestUpdateCache ();
		}

		public bool isActive ()
		{
			return mEnabled && mBlockerCount == 0;
		}

		public void addBlocker ()
		{
			++mBlockerCount;
		}

		public void removeBlocker ()
		{
			--mBlockerCount;
		}

		public int getBlockerCount ()
		{
			return mBlockerCount;
		}

		/// <summary>
		/// The construction the node belongs to, or null for terrain nodes.
		/// </summary>
		public void setTag (object tag)
		{
			mTag = tag;
		}

		public object getTag ()
		{
			return mTag;
		}

		/// <summary>
		/// Opening gives the node fresh search data for this execution id; data from an older
		/// search counts as neither open nor closed.
		/// </summary>
		public void open (int executionId)
		{
			mAStarData = new AStarData (executionId);
		}

		public void close ()
		{
			mAStarData.close ();
		}

		public bool isOpen (int executionId)
		{
			return mAStarData != null && mAStarData.getExecutionId () == executionId && mAStarData.isOpen ();
		}

		public bool isClosed (int executionId)
		{
			return mAStarData != null && mAStarData.getExecutionId () == executionId && !mAStarData.isOpen ();
		}

		public AStarData getAStarData ()
		{
			return mAStarData;
		}

		public void setColor (NavigationColor color)
		{
			mColor = color;
		}

		/// <summary>
		/// Index of the connected region of active nodes; -1 for inactive nodes and before the
		/// graph's cache is updated.
		/// </summary>
		public int getColorIndex ()
		{
			return mColor != null ? mColor.getIndex () : NavigationColor.InvalidIndex;
		}

		/// <summary>
		/// Path distances from the exterior door of each airlock that reaches this node; null if
		/// no airlock ever reached it.
		/// </summary>
		public List<AirlockDistance> getAirlockDistances ()
		{
			return mAirlockDistances;
		}

		public void addAirlockDistance (AirlockDistance airlockDistance)
		{
			if (mAirlockDistances == null)
				mAirlockDistances = new List<AirlockDistance> ();
			mAirlockDistances.Add (airlockDistance);
		}

		public void clearAirlockDistances ()
		{
			if (mAirlockDistances != null)
				mAirlockDistances.Clear ();
		}
	}
}
