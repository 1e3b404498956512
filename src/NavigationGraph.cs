using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Nodes and links that characters walk on. There are two graphs: the exterior one, a grid of
	/// nodes over the terrain that constructions, rocks and ships block, and the interior one,
	/// whose nodes are added by modules and corridors. Both share a 16 x 16 cell grid, laid out by
	/// createGrid, that buckets nodes by position for the queries. Paths are searched by the single
	/// AStar, one request at a time, from update.
	/// </summary>
	public class NavigationGraph
	{
		/// <summary>
		/// The grid is 800 units across, enough for the 375-unit building radius around the
		/// centre, with nodes every 2.5 units, so 321 x 321 nodes at most, and 50-unit cells.
		/// </summary>
		public const float GridSize = 800f;
		public const float NodeSpacing = 2.5f;
		public const int CellCount = 16;
		public const float CellSize = GridSize / CellCount;
		/// <summary>
		/// Searches finished per update at most; one that needs more slices ends the update.
		/// </summary>
		public const int MaxPathsPerUpdate = 8;

		private class PathRequest
		{
			public NavigationGraph mGraph;
			public Character mCharacter;
			public Vector3 mStartPosition;
			public Vector3 mEndPosition;
			public int mFlags;
			public NavigationPath mPath = new NavigationPath ();
		}

		private static NavigationGraph mExterior = new NavigationGraph ();
		private static NavigationGraph mInterior = new NavigationGraph ();
		private static AStar mAStar = new AStar ();
		private static Queue<PathRequest> mRequests = new Queue<PathRequest> ();
		private static PathRequest mCurrentRequest;
		private static NavigationPath mCurrentResult;
		/// <summary>
		/// Corner of the cell grid with the lowest x and z, set by createGrid.
		/// </summary>
		private static Vector3 mOrigin;

		private NavigationCell[,] mCells = new NavigationCell[CellCount, CellCount];
		private NavigationColorList mColors = new NavigationColorList ();
		private bool mCacheDirty = true;
		private int mAirlockCount;

		public NavigationGraph ()
		{
			for (int i = 0; i < CellCount; ++i)
				for (int j = 0; j < CellCount; ++j)
					mCells [i, j] = new NavigationCell ();
		}

		public static NavigationGraph getExterior ()
		{
			return mExterior;
		}

		public static NavigationGraph getInterior ()
		{
			return mInterior;
		}

		public static NavigationGraph getInstance (Location location)
		{
			return location == Location.Interior ? mInterior : mExterior;
		}

		public static AStar getAStar ()
		{
			return mAStar;
		}

		/// <summary>
		/// Removes every node and drops pending path requests.
		/// </summary>
		public void clear ()
		{
			foreach (NavigationCell cell in mCells)
				cell.clear ();
			mColors.invalidateAll ();
			mAirlockCount = 0;
			mCacheDirty = true;
			mRequests.Clear ();
			mCurrentRequest = null;
			mAStar = new AStar ();
		}

		/// <summary>
		/// Fills the graph with a grid of nodes on the floor around the centre, within a circle of
		/// GridSize / 2, each linked to its eight neighbours.
		/// </summary>
		public void createGrid (Vector3 center)
		{
			clear ();
			mOrigin = new Vector3 (center.x - GridSize * 0.5f, 0f, center.z - GridSize * 0.5f);
			int count = (int)(GridSize / NodeSpacing) + 1;
			NavigationNode[,] grid = new NavigationNode[count, count];
			float sqrRadius = GridSize * GridSize * 0.25f;
			for (int x = 0; x < count; ++x)
			{
				for (int z = 0; z < count; ++z)
				{
					Vector3 position = mOrigin + new Vector3 (x * NodeSpacing, 0f, z * NodeSpacing);
					float dx = position.x - center.x;
					float dz = position.z - center.z;
					Vector3 floorPosition;
					if (dx * dx + dz * dz > sqrRadius || !PhysicsUtil.findFloor (position, out floorPosition))
						continue;

					NavigationNode node = addNode (floorPosition);
					grid [x, z] = node;
					linkGridNode (node, grid, x - 1, z);
					linkGridNode (node, grid, x - 1, z - 1);
					linkGridNode (node, grid, x, z - 1);
					if (x + 1 < count)
						linkGridNode (node, grid, x + 1, z - 1);
				}
			}
		}

		private static void linkGridNode (NavigationNode node, NavigationNode[,] grid, int x, int z)
		{
			if (x >= 0 && z >= 0 && grid [x, z] != null)
				NavigationNode.link (node, grid [x, z]);
		}

		public NavigationNode addNode (Vector3 position)
		{
			NavigationNode node = new NavigationNode (position);
			getCell (position).addNode (node);
			mCacheDirty = true;
			return node;
		}

		/// <summary>
		/// Removes a node and its links both ways; it is also disabled, so anyone still holding it
		/// will not walk to it.
		/// </summary>
		public void removeMode (NavigationNode node)
		{
			getCell (node.getPosition ()).remove (node);
			NavigationNode[] links = node.getLinks ();
			for (int i = 0; i < links.Length; ++i)
				links [i].removeLink (node);
			node.clearLinks ();
			node.setEnabled (false);
			mCacheDirty = true;
		}

		public NavigationCell getCell (int x, int y)
		{
			return mCells [x, y];
		}

		private NavigationCell getCell (Vector3 position)
		{
			Vector2i indices = getCellIndices (position);
			return mCells [indices.x, indices.y];
		}

		/// <summary>
		/// Positions outside the grid give the nearest border cell.
		/// </summary>
		public Vector2i getCellIndices (Vector3 position)
		{
			return new Vector2i (Mathf.Clamp (Mathf.FloorToInt ((position.x - mOrigin.x) / CellSize), 0, CellCount - 1),
				Mathf.Clamp (Mathf.FloorToInt ((position.z - mOrigin.z) / CellSize), 0, CellCount - 1));
		}

		/// <summary>
		/// Nodes within radius of position, measured flat (x and z only).
		/// </summary>
		private List<NavigationNode> findNodes (Vector3 position, float radius)
		{
			List<NavigationNode> result = new List<NavigationNode> ();
			Vector2i min = getCellIndices (position - new Vector3 (radius, 0f, radius));
			Vector2i max = getCellIndices (position + new Vector3 (radius, 0f, radius));
			for (int i = min.x; i <= max.x; ++i)
			{
				for (int j = min.y; j <= max.y; ++j)
				{
					List<NavigationNode> nodes = mCells [i, j].getNodes ();
					for (int k = 0; k < nodes.Count; ++k)
					{
						float dx = nodes [k].getPosition ().x - position.x;
						float dz = nodes [k].getPosition ().z - position.z;
						if (dx * dx + dz * dz < radius * radius)
							result.Add (nodes [k]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Nearest active node (any node with AIFlags.IgnoreActive) other than excludedNode, or
		/// null if there is none. Cells are searched in growing rings around the position's cell
		/// until no closer node can be left outside.
		/// </summary>
		public NavigationNode findNearestNode (Vector3 position, int flags = 0, NavigationNode excludedNode = null)
		{
			bool ignoreActive = (flags & (int)AIFlags.IgnoreActive) != 0;
			Vector2i center = getCellIndices (position);
			NavigationNode nearestNode = null;
			float nearestSqrDistance = float.MaxValue;
			for (int ring = 0; ring < CellCount; ++ring)
			{
				for (int i = Mathf.Max (center.x - ring, 0); i <= Mathf.Min (center.x + ring, CellCount - 1); ++i)
				{
					for (int j = Mathf.Max (center.y - ring, 0); j <= Mathf.Min (center.y + ring, CellCount - 1); ++j)
					{
						// Inner cells were searched by the previous rings.
						if (Mathf.Abs (i - center.x) != ring && Mathf.Abs (j - center.y) != ring)
							continue;
						List<NavigationNode> nodes = mCells [i, j].getNodes ();
						for (int k = 0; k < nodes.Count; ++k)
						{
							NavigationNode node = nodes [k];
							if (node == excludedNode || (!ignoreActive && !node.isActive ()))
								continue;
							float sqrDistance = (node.getPosition () - position).sqrMagnitude;
							if (sqrDistance < nearestSqrDistance)
							{
								nearestNode = node;
								nearestSqrDistance = sqrDistance;
							}
						}
					}
				}
				// Cells beyond this ring are at least ring cells away.
				float ringDistance = ring * CellSize;
				if (nearestNode != null && nearestSqrDistance <= ringDistance * ringDistance)
					break;
			}
			return nearestNode;
		}

		/// <summary>
		/// Every node within radius gets one more blocker; the same position and radius must be
		/// passed to removeBlocker.
		/// </summary>
		public void addBlocker (Vector3 position, float radius)
		{
			foreach (NavigationNode node in findNodes (position, radius))
				node.addBlocker ();
			mCacheDirty = true;
		}

		public void removeBlocker (Vector3 position, float radius)
		{
			foreach (NavigationNode node in findNodes (position, radius))
				node.removeBlocker ();
			mCacheDirty = true;
		}

		/// <summary>
		/// Moves the nodes within radius onto the floor again, after the terrain there changed.
		/// </summary>
		public void snapNodesToFloor (Vector3 position, float radius)
		{
			foreach (NavigationNode node in findNodes (position, radius))
			{
				Vector3 floorPosition;
				if (PhysicsUtil.findFloor (node.getPosition (), out floorPosition))
					node.setPosition (floorPosition);
			}
		}

		/// <summary>
		/// Returns at once a path that stays Calculating until update has searched it.
		/// </summary>
		public NavigationPath calculatePath (Character character, Vector3 startPosition, Vector3 endPosition, int flags)
		{
			PathRequest request = new PathRequest ();
			request.mGraph = this;
			request.mCharacter = character;
			request.mStartPosition = startPosition;
			request.mEndPosition = endPosition;
			request.mFlags = flags;
			mRequests.Enqueue (request);
			return request.mPath;
		}

		/// <summary>
		/// Marks colours and airlock distances of both graphs as stale.
		/// </summary>
		public static void requestUpdateCache ()
		{
			mExterior.mCacheDirty = true;
			mInterior.mCacheDirty = true;
		}

		/// <summary>
		/// Refreshes stale caches, then runs the path search: queued requests are started one after
		/// the other, and a search that needs more than one slice goes on in the next update.
		/// </summary>
		public static void update ()
		{
			mExterior.updateCache ();
			mInterior.updateCache ();
			for (int pathCount = 0; pathCount < MaxPathsPerUpdate; ++pathCount)
			{
				if (mAStar.isBusy ())
					mAStar.update ();
				else if (!startRequest ())
					return;
				if (mAStar.isBusy ())
					return;

				List<NavigationNode> nodes = mCurrentResult.getNodes ();
				for (int i = nodes.Count - 1; i >= 0; --i)
					mCurrentRequest.mPath.addNodeFront (nodes [i]);
				mCurrentRequest.mPath.setStatus (mCurrentResult.getStatus ());
			}
		}

		/// <summary>
		/// Starts the next request whose character still waits for it. Without a start or end node,
		/// or when the two lie in regions of different colour, the path is blocked without a search.
		/// </summary>
		private static bool startRequest ()
		{
			while (mRequests.Count > 0)
			{
				mCurrentRequest = mRequests.Dequeue ();
				if (mCurrentRequest.mCharacter.getPath () != mCurrentRequest.mPath)
					continue;

				NavigationGraph graph = mCurrentRequest.mGraph;
				int flags = mCurrentRequest.mFlags;
				NavigationNode startNode = graph.findNearestNode (mCurrentRequest.mStartPosition, flags);
				NavigationNode endNode = graph.findNearestNode (mCurrentRequest.mEndPosition, flags);
				if (startNode == null || endNode == null ||
					((flags & (int)AIFlags.IgnoreActive) == 0 && startNode.getColorIndex () != endNode.getColorIndex ()))
				{
					mCurrentResult = new NavigationPath ();
					mCurrentResult.setStatus (NavigationPath.Status.Blocked);
				}
				else
					mCurrentResult = mAStar.calculatePath (graph, mCurrentRequest.mCharacter, mCurrentRequest.mStartPosition, mCurrentRequest.mEndPosition, flags);
				return true;
			}
			return false;
		}

		private IEnumerable<NavigationNode> getNodes ()
		{
			foreach (NavigationCell cell in mCells)
				foreach (NavigationNode node in cell.getNodes ())
					yield return node;
		}

		/// <summary>
		/// Gives each connected region of active nodes its own colour, and on the exterior graph
		/// measures the path distance from every built airlock.
		/// </summary>
		private void updateCache ()
		{
			if (!mCacheDirty)
				return;
			mCacheDirty = false;
			mColors.invalidateAll ();
			Stack<NavigationNode> stack = new Stack<NavigationNode> ();
			foreach (NavigationNode node in getNodes ())
			{
				if (!node.isActive () || node.getColorIndex () != NavigationColor.InvalidIndex)
					continue;
				NavigationColor color = mColors.addColor ();
				node.setColor (color);
				stack.Push (node);
				while (stack.Count > 0)
				{
					foreach (NavigationNode link in stack.Pop ().getLinks ())
					{
						if (link.isActive () && link.getColorIndex () == NavigationColor.InvalidIndex)
						{
							link.setColor (color);
							stack.Push (link);
						}
					}
				}
			}
			if (this == mExterior)
				updateAirlockDistances ();
		}

		/// <summary>
		/// Dijkstra over active nodes from the node nearest each airlock's exterior door.
		/// </summary>
		private void updateAirlockDistances ()
		{
			foreach (NavigationNode node in getNodes ())
				node.clearAirlockDistances ();
			mAirlockCount = 0;
			List<Module> airlocks = Module.getCategoryModules (Module.Category.Airlock);
			if (airlocks == null)
				return;

			PriorityQueue<NavigationNode, float> queue = new PriorityQueue<NavigationNode, float> ();
			foreach (Module airlock in airlocks)
			{
				if (!airlock.isBuilt ())
					continue;
				++mAirlockCount;
				NavigationNode startNode = findNearestNode (airlock.getPoint ("exit_point").position);
				if (startNode == null)
					continue;
				queue.Enqueue (startNode, 0f);
				NavigationNode node;
				float distance;
				while (queue.TryDequeue (out node, out distance))
				{
					if (isReachedBy (node, airlock))
						continue;
					node.addAirlockDistance (new AirlockDistance (airlock, distance));
					foreach (NavigationNode link in node.getLinks ())
					{
						if (link.isActive () && !isReachedBy (link, airlock))
							queue.Enqueue (link, distance + (link.getPosition () - node.getPosition ()).magnitude);
					}
				}
			}
		}

		/// <summary>
		/// Airlocks are measured one after the other, so a node already reached by the current one
		/// has it last in its list.
		/// </summary>
		private static bool isReachedBy (NavigationNode node, Module airlock)
		{
			List<AirlockDistance> airlockDistances = node.getAirlockDistances ();
			return airlockDistances != null && airlockDistances.Count > 0 && airlockDistances [airlockDistances.Count - 1].getAirlock () == airlock;
		}

		/// <summary>
		/// Colour of the exterior node nearest the position, or -1 if there is none.
		/// </summary>
		public static int getExteriorColorIndex (Vector3 position)
		{
			NavigationNode node = mExterior.findNearestNode (position);
			return node != null ? node.getColorIndex () : NavigationColor.InvalidIndex;
		}

		/// <summary>
		/// True when a built airlock leads to the position over the exterior graph, or, while
		/// there are no airlocks yet, when any node is near it.
		/// </summary>
		public static bool isExteriorLocationReachable (Vector3 position)
		{
			NavigationNode node = mExterior.findNearestNode (position);
			if (node == null)
				return false;
			List<AirlockDistance> airlockDistances = node.getAirlockDistances ();
			return mExterior.mAirlockCount == 0 || (airlockDistances != null && airlockDistances.Count > 0);
		}
	}
}
