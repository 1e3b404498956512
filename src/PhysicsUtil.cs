using UnityEngine;

namespace Planetbase
{
	public static class PhysicsUtil
	{
		/// <summary>
		/// Rays start this high above the ground and reach as far below it, so every floor under a
		/// position is found, whatever the height of the position itself.
		/// </summary>
		public const float RayHeight = 1000f;

		/// <summary>
		/// Finds the highest floor on the given layers (the terrain by default) under or over the
		/// position. On a miss, floorPosition is zero.
		/// </summary>
		public static bool findFloor (Vector3 position, out Vector3 floorPosition, int layerMask = Constants.LayerMaskTerrain)
		{
			Vector3 floorNormal;
			return findFloor (position, out floorPosition, out floorNormal, layerMask);
		}

		public static bool findFloor (Vector3 position, out Vector3 floorPosition, out Vector3 floorNormal, int layerMask = Constants.LayerMaskTerrain)
		{
			Ray ray = new Ray (new Vector3 (position.x, RayHeight, position.z), Vector3.down);
			RaycastHit hit;
			bool found = Physics.Raycast (ray, out hit, RayHeight * 2f, layerMask);
			floorPosition = hit.point;
			floorNormal = hit.normal;
			return found;
		}
	}
}
