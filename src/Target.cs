/*
 * Describes a movement destination: a position, a location, an optional selectable, an optional
 * facing and an arrival radius, defaulting to 0.25. isReached ignores height. It first accepts a
 * character target at its live position, then rejects a facing off by more than 5 degrees, then
 * tests the stored position.
 */
using UnityEngine;

namespace Planetbase
{
	public class Target
	{
		/// <summary>
		/// Copies the selectable's position once; later moves of a non-character selectable aren't
		/// followed unless setPosition is called.
		/// </summary>
		public Target(Selectable selectable)
		{
			mPosition = selectable.getPosition();
			mLocation = selectable.getLocation();
			mSelectable = selectable;
		}
		
		public Target(Vector3 position, Location location)
		{
			mPosition = position;
			mLocation = location;
			mSelectable = null;
		}
		
		public Target(Selectable selectable, Vector3 position, Quaternion rotation)
		{
			mPosition = position;
			mLocation = selectable.getLocation();
			mRotation = rotation;
			mSelectable = selectable;
		}

		public Target(Selectable selectable, Vector3 position)
		{
			mPosition = position;
			mLocation = selectable.getLocation();
			mSelectable = selectable;
		}

		public Target(Selectable selectable, float radius)
		{
			mPosition = selectable.getPosition();
			mLocation = selectable.getLocation();
			mSelectable = selectable;
            mRadius = radius;
		}

		public Location getLocation()
		{
			return mLocation;
		}

		public Vector3 getPosition()
		{
			return mPosition;
		}

		public Quaternion? getRotation()
		{
			return mRotation;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}

		public void setPosition(Vector3 position)
		{
			mPosition = position;
		}

		public void setRadius(float radius)
		{
			mRadius = radius;
		}

		public float getRadius()
		{
			return mRadius;
		}

		/// <summary>
		/// displacement widens the radius. For example, 0.25 + 0.1 = 0.35, whose square 0.1225
		/// accepts a horizontal gap of 0.3.
		/// </summary>
		public bool isReached(Vector3 position, Quaternion rotation, float displacement)
		{
			float radius = mRadius + displacement;

			// Check dynamic targets.
			Character characterTarget = mSelectable as Character;
			// A character target counts as reached near its current position, before any rotation
			// check.
			if (characterTarget != null && isReached(position, characterTarget.getPosition(), radius))
			{
				return true;
			}

			// Rotation is checked only when the constructor that takes a rotation was used.
			if (mRotation.HasValue && Quaternion.Angle(mRotation.Value, rotation) > 5.0f)
			{
				return false;
			}

			return isReached(mPosition, position, radius);
		}

		private static bool isReached(Vector3 positionA, Vector3 positionB, float radius)
		{
			// Vector3 is a struct, so zeroing y here leaves the caller's vectors unchanged.
			positionA.y = 0.0f;
			positionB.y = 0.0f;

			return (positionB - positionA).sqrMagnitude <= radius * radius;
		}

		public string getDescription()
		{
			string description = string.Empty;

			if (mSelectable != null)
			{
				description = "(" + mSelectable.getName() + " - " + mPosition + ")";
			}
			else
			{
				description = "(" + mPosition + ")";
			}

			// FlagIgnoreLocks shows in text as "ExcludeSelectableNodes".
			if (hasFlag(FlagIgnoreLocks))
			{
				description += " ExcludeSelectableNodes";
			}

			return description;
		}

		public override string ToString()
		{
			return getDescription();
		}

		public void setFlag(int flag)
		{
			mFlags |= flag;
		}

		public bool hasFlag(int flag)
		{
			return (mFlags & flag) != 0;
		}

		public const int FlagIgnoreLocks = 1 << 0;

		private int mFlags = 0;
		private Location mLocation;
		private Vector3 mPosition;
		private Quaternion? mRotation;
		private Selectable mSelectable;
		private float mRadius = DefaultRadius;
		public const float DefaultRadius = 0.25f;
	}
}
