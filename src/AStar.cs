/*
 * Runs an A* search over a NavigationGraph in time slices. calculatePath snaps both positions to
 * their nearest graph nodes, seeds the open list and runs the first slice. While isBusy stays
 * true, the caller keeps calling update, and each call resumes with the same open list under a
 * larger iteration cap and heuristic weight. Later slices therefore favour nodes near the goal
 * over path length. The shared NavigationPath ends as Complete, Partial or Blocked, and per-node
 * scores live in each node's AStarData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public class AStar
	{
		/// <summary>
		/// Incremented by each calculatePath and passed to the node open and closed checks, so this
		/// search's marks are told apart from earlier searches.
		/// </summary>
		private int mExecutionId;
		private int mFlags;
		private Character mCharacter;
		private NavigationPath mPath;
		private NavigationNode mStartNode;
		private NavigationNode mEndNode;
		private List<NavigationNode> mOpenNodes = new List<NavigationNode>();
		private int mUpdateIndex;
		private int mIterationCount;
		private bool mBusy;
		/// <summary>
		/// Entries are cumulative totals across update calls, not per-call budgets: the first call
		/// stops after 300 iterations in all, the second after 1300. HeuristicWeights gives the
		/// weight for the same call index.
		/// </summary>
		public static readonly int[] UpdateIterations = new int[] { 300, 1300, 2300, 2800, 3300, 3800 };
		public static readonly float[] HeuristicWeights = new float[] { 1f, 1f, 3f, 6f, 8f, 10f };
		/// <summary>
		/// Equals the last entry, so in the final slice the while condition stops the loop before
		/// the early return can fire. That slice always finishes the search, and mUpdateIndex never
		/// passes the end of the arrays.
		/// </summary>
		public static readonly int AStarMaxIterations = UpdateIterations [UpdateIterations.Length - 1];
		private PerformanceTimer mAStarTimer = new PerformanceTimer("A*", 0);

		public NavigationPath calculatePath (NavigationGraph graph, Character character, Vector3 startPosition, Vector3 endPosition, int flags)
		{
			// A search already in progress is not restarted; the caller gets null.
			if (mBusy)
				return null;

			mExecutionId++;
			mCharacter = character;
			mOpenNodes.Clear ();
			mFlags = flags;
			mStartNode = graph.findNearestNode (startPosition, flags, null);
			mEndNode = graph.findNearestNode (endPosition, flags, null);
			mUpdateIndex = 0;
			mIterationCount = 0;
			mPath = new NavigationPath ();
			// If either endpoint has no nearest node, update still runs, finds the open list
			// empty, sets Blocked again and clears mBusy.
			if (mStartNode != null && mEndNode != null)
			{
				openNode (mStartNode);
				mStartNode.getAStarData ().setHScore (heuristic (mStartNode, mEndNode, HeuristicWeights [0]));
				mPath.setStatus (NavigationPath.Status.Processing);
				mBusy = true;
			}
			else
			{
				mPath.setStatus (NavigationPath.Status.Blocked);
				mBusy = false;
			}
			update ();
			return mPath;
		}

		private void openNode (NavigationNode node)
		{
			node.open (mExecutionId);
			mOpenNodes.Add (node);
		}

		private void closeNode (int i)
		{
			mOpenNodes [i].close ();
			mOpenNodes.RemoveAt (i);
		}

		public bool isBusy ()
		{
			return mBusy;
		}

		public void update ()
		{
			mAStarTimer.start ();
			// Every open node is re-scored with this slice's weight, so F scores stay comparable
			// across the open list.
			float heuristicWeight = HeuristicWeights [mUpdateIndex];
			int maxIterations = UpdateIterations [mUpdateIndex];
			++mUpdateIndex;
			NavigationNode bestOpenNode = null;
			for (int openNodeIndex = 0, openNodesCount = mOpenNodes.Count; openNodeIndex < openNodesCount; ++openNodeIndex)
				mOpenNodes [openNodeIndex].getAStarData ().setHScore (heuristic (mOpenNodes [openNodeIndex], mEndNode, heuristicWeight));

			while (mOpenNodes.Count > 0 && mIterationCount < AStarMaxIterations)
			{
				++mIterationCount;
				// Budget spent: return with the path still Processing and mBusy true, so the next
				// update resumes from here.
				if (mIterationCount > maxIterations)
				{
					mAStarTimer.check (mCharacter.getName () + ", A* " + mIterationCount + " iterations", (int)PerformanceTimer.OperationType.Ai);
					return;
				}
				int bestOpenNodeIndex;
				bestOpenNode = findBestOpenNode (out bestOpenNodeIndex);
				// The goal stays in the open list, so Count > 0 below means it was reached; if
				// start equals end, the path is that one node.
				if (bestOpenNode == mEndNode)
					break;

				closeNode (bestOpenNodeIndex);
				NavigationNode[] links = bestOpenNode.getLinks ();
				if (links != null)
				{
					for (int i = 0, count = links.Length; i < count; ++i)
					{
						NavigationNode link = links [i];
						if ((!link.isActive () && (mFlags & (int)AIFlags.IgnoreActive) == 0) || link.isClosed (mExecutionId))
							continue;

						// G is the parent's G plus the straight-line length of the link.
						float g = bestOpenNode.getAStarData ().getGScore () + (link.getPosition () - bestOpenNode.getPosition ()).magnitude;
						if (link.isOpen (mExecutionId))
						{
							AStarData astarData = link.getAStarData ();
							if (g < astarData.getGScore ())
							{
								astarData.setPreviousNode (bestOpenNode);
								astarData.setGScore (g);
							}
						}
						else
						{
							openNode (link);
							AStarData astarData = link.getAStarData ();
							astarData.setPreviousNode (bestOpenNode);
							astarData.setGScore (g);
							astarData.setHScore (heuristic (link, mEndNode, heuristicWeight));
						}
					}
				}
			}
			if (mOpenNodes.Count > 0)
			{
				// If the cap was hit, the search is Partial; an empty open list means the goal is
				// unreachable.
				NavigationPath.Status status = mIterationCount < AStarMaxIterations ? NavigationPath.Status.Complete : NavigationPath.Status.Partial;
				mPath.setStatus (status);
				NavigationNode node = bestOpenNode;
				if (status == NavigationPath.Status.Partial)
					node = findBestHeuristicOpenNode ();

				// Walks the back pointers from the chosen node and adds each one to the front, so
				// the path runs start to end.
				for (; node != null; node = node.getAStarData ().getPreviousNode ())
					mPath.addNodeFront (node);
			}
			else
				mPath.setStatus (NavigationPath.Status.Blocked);
			mAStarTimer.check (mCharacter.getName () + ", A* " + mIterationCount + " iterations", (int)PerformanceTimer.OperationType.Ai);
			mBusy = false;
		}

		/// <summary>
		/// Linear scan of the open list; on equal F the earlier node wins.
		/// </summary>
		private NavigationNode findBestOpenNode (out int index)
		{
			NavigationNode bestOpenNode = null;
			float bestFScore = float.MaxValue;
			int bestOpenNodeIndex = 0;
			for (int openNodeIndex = 0, openNodesCount = mOpenNodes.Count; openNodeIndex < openNodesCount; ++openNodeIndex)
			{
				NavigationNode openNode = mOpenNodes [openNodeIndex];
				float fscore = openNode.getAStarData ().getFScore ();
				if (fscore < bestFScore)
				{
					bestOpenNode = openNode;
					bestFScore = fscore;
					bestOpenNodeIndex = openNodeIndex;
				}
			}
			index = bestOpenNodeIndex;
			return bestOpenNode;
		}

		private NavigationNode findBestHeuristicOpenNode ()
		{
			NavigationNode bestOpenNode = null;
			float bestHScore = float.MaxValue;
			for (int openNodeIndex = 0, openNodesCount = mOpenNodes.Count; openNodeIndex < openNodesCount; ++openNodeIndex)
			{
				NavigationNode openNode = mOpenNodes [openNodeIndex];
				float hscore = openNode.getAStarData ().getHScore ();
				if (hscore < bestHScore)
				{
					bestOpenNode = openNode;
					bestHScore = hscore;
				}
			}
			return bestOpenNode;
		}

		public int getExecutionId ()
		{
			return mExecutionId;
		}

		/// <summary>
		/// Weighted straight-line distance; for nodes 5 apart with weight 3 it returns 15.
		/// </summary>
		public static float heuristic (NavigationNode nodeA, NavigationNode nodeB, float weight)
		{
			return weight * (nodeA.getPosition () - nodeB.getPosition ()).magnitude;
		}
	}
}
