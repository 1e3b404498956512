using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Simple class holding useful transform data.
	/// </summary>
	/// <remarks>
	/// The difference between this class and the Unity Transform is that
	/// the transform does not contain parent data, so each transform can be
	/// handled independently from others.
	/// Additionally, this class is mainly used to hold transformation state,
	/// like for example camera interpolation from one state to another.
	/// </remarks>
	public class SimpleTransform
	{
		/// <summary>
		/// Transformation position.
		/// </summary>
		private Vector3		mPosition;

		/// <summary>
		/// Transformation orientation.
		/// </summary>
		private Quaternion	mOrientation;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SimpleTransform()
		{
		}

		/// <summary>
		/// Creates a SimpleTransform with the given position and orientation.
		/// </summary>
		/// <param name="position">The position to use.</param>
		/// <param name="orientation">The orientation to use.</param>
		public SimpleTransform(Vector3 position, Quaternion orientation)
		{
			mPosition = position;
			mOrientation = orientation;
		}

		/// <summary>
		/// Creates a SimpleTransform from a Unity Transform.
		/// </summary>
		/// <param name="transform">Unity Transform to copy from.</param>
		public SimpleTransform(Transform transform)
		{
			mPosition = transform.position;
			mOrientation = transform.rotation;
		}

		/// <summary>
		/// Returns the position.
		/// </summary>
		/// <returns>The position.</returns>
		public Vector3 getPosition()
		{
			return mPosition;
		}

		/// <summary>
		/// Returns the orientation.
		/// </summary>
		public Quaternion getRotation()
		{
			return mOrientation;
		}

		/// <summary>
		/// Interpolates the transformation from one state to another.
		/// </summary>
		/// <param name="from">State to interpolate from.</param>
		/// <param name="to">State to interpolate to.</param>
		/// <param name="t">Interpolation value.</param>
		public void interpolate(SimpleTransform from, SimpleTransform to, float t)
		{
			// Position moves on a straight line while orientation moves along the shortest arc, so
			// t = 0.5 lands halfway on both.
			mPosition = Vector3.Lerp(from.mPosition, to.mPosition, t);
			// t is not clamped here; Unity's Lerp and Slerp clamp it to the range 0 to 1.
			mOrientation = Quaternion.Slerp(from.mOrientation, to.mOrientation, t);
		}

		/// <summary>
		/// Applies the transformation to a Unity Transform.
		/// </summary>
		/// <param name="transform">Unity Transform to apply transformation to.</param>
		public void apply(Transform transform)
		{
			transform.position = mPosition;
			transform.rotation = mOrientation;
		}

		/// <summary>
		/// Sets the transformation to focus on the given position from the given distance.
		/// </summary>
		/// <param name="position">Position to focus on.</param>
		/// <param name="distance">Distance from position to focus on.</param>
		public void focusOn(Vector3 position, float distance)
		{
			// The offset is taken only in the horizontal plane, so the current height does not
			// change the approach direction.
			Vector3 directionToCamera = new Vector3(position.x - mPosition.x, 0.0f, position.z - mPosition.z).normalized;
			// The new position stays on the side it was already on, at the given horizontal
			// distance from the target.
			mPosition = position - directionToCamera * distance;
			// Raising the height by the same distance gives a 45 degree downward view; for
			// distance 10 the camera ends up 10 across and 10 up.
			mPosition.y += distance;
			// If the camera was directly above the target, the horizontal direction is zero and
			// the camera is placed straight above it at height distance.
			mOrientation = Quaternion.LookRotation((position - mPosition).normalized);
		}

		/// <summary>
		/// Overrides the text conversion method to provide readable output when using this class.
		/// </summary>
		/// <returns>Position and orientation as a string.</returns>
		public override string ToString()
		{
			return "[" + mPosition + ", " + mOrientation + "]";
		}
	}

}
