/*
 * Cuts a hole in a mesh by rebuilding its triangle index list from only the triangles lying wholly
 * outside a sphere. The vertex array is left unchanged, so vertices of removed triangles stay in
 * it, unreferenced.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public static class MeshUtil
	{
		/// <summary>
		/// Removes every triangle with a vertex inside the sphere (in the mesh's local space).
		/// </summary>
		public static void makeSphericHole (Mesh mesh, Vector3 center, float radius)
		{
			Vector3[] vertices = mesh.vertices;
			int[] triangles = mesh.triangles;
			List<int> keptTriangles = new List<int> (triangles.Length);
			float sqrRadius = radius * radius;
			// Squared distances spare a square root per vertex. A vertex exactly on the radius
			// counts as inside. Trailing indices that don't make a whole triangle are dropped.
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				if ((vertices [triangles [i]] - center).sqrMagnitude > sqrRadius &&
					(vertices [triangles [i + 1]] - center).sqrMagnitude > sqrRadius &&
					(vertices [triangles [i + 2]] - center).sqrMagnitude > sqrRadius)
				{
					keptTriangles.Add (triangles [i]);
					keptTriangles.Add (triangles [i + 1]);
					keptTriangles.Add (triangles [i + 2]);
				}
			}
			mesh.triangles = keptTriangles.ToArray ();
		}
	}
}
