using UnityEngine;

namespace Planetbase
{
	public static class MathUtil
	{
		public static Vector3 Floor (Vector3 v)
		{
			return new Vector3 (Mathf.Floor (v.x), Mathf.Floor (v.y), Mathf.Floor (v.z));
		}

		public static Vector3 Rounded (Vector3 v)
		{
			return new Vector3 (Mathf.RoundToInt (v.x), Mathf.RoundToInt (v.y), Mathf.RoundToInt (v.z));
		}

		/// <summary>
		/// Per component, as Mathf.Sign: 1 for zero or positive, -1 for negative.
		/// </summary>
		public static Vector3 Sign (Vector3 v)
		{
			return new Vector3 (Mathf.Sign (v.x), Mathf.Sign (v.y), Mathf.Sign (v.z));
		}

		/// <summary>
		/// The direction with its height removed, normalized.
		/// </summary>
		public static Vector3 flatDirection (Vector3 direction)
		{
			direction.y = 0f;
			return direction.normalized;
		}

		/// <summary>
		/// A random horizontal vector inside a circle of the given radius.
		/// </summary>
		public static Vector3 randFlatVector (float radius)
		{
			float angle = Random.Range (0f, Mathf.PI * 2f);
			float distance = Random.Range (0f, radius);
			return new Vector3 (Mathf.Sin (angle) * distance, 0f, Mathf.Cos (angle) * distance);
		}
	}
}
