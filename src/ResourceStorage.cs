using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// The storage slots of a storage module: a grid of stacks on the module's floor.
	/// </summary>
	public class ResourceStorage
	{
		private const float SlotSpacing = 1.25f;
		private const float SlotMaxHeight = 2.0f;
		/// <summary>
		/// Space kept free between the outermost slots and the module's wall.
		/// </summary>
		private const float WallMargin = 1.5f;

		private List<StorageSlot> mSlots = new List<StorageSlot>();

		/// <summary>
		/// For deserialization.
		/// </summary>
		public ResourceStorage()
		{
		}

		/// <summary>
		/// Lays slots SlotSpacing apart on a grid centred on position, keeping those within the
		/// radius minus WallMargin.
		/// </summary>
		public ResourceStorage(Vector3 position, float radius)
		{
			float maxDistance = radius - WallMargin;
			int halfCount = Mathf.FloorToInt(maxDistance / SlotSpacing);
			for (int x = -halfCount; x <= halfCount; ++x)
			{
				for (int z = -halfCount; z <= halfCount; ++z)
				{
					Vector3 offset = new Vector3(x * SlotSpacing, 0.0f, z * SlotSpacing);
					if (offset.magnitude <= maxDistance)
					{
						mSlots.Add(new StorageSlot(position + offset, SlotMaxHeight));
					}
				}
			}
		}

		/// <summary>
		/// The slot with space nearest to position, or null when every slot is full.
		/// </summary>
		public StorageSlot findFreeSlot(Vector3 position)
		{
			StorageSlot nearestSlot = null;
			float nearestDistance = float.MaxValue;
			foreach (StorageSlot slot in mSlots)
			{
				float distance = (slot.getPosition() - position).sqrMagnitude;
				if (slot.isSpaceAvailable() && distance < nearestDistance)
				{
					nearestSlot = slot;
					nearestDistance = distance;
				}
			}

			return nearestSlot;
		}

		/// <summary>
		/// Number of slots that still have space.
		/// </summary>
		public int getEmptySlotCount()
		{
			int count = 0;
			foreach (StorageSlot slot in mSlots)
			{
				if (slot.isSpaceAvailable())
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Fraction of the slots that are full, 0 to 1.
		/// </summary>
		public float getSpaceRatio()
		{
			return mSlots.Count > 0 ? 1.0f - (float)getEmptySlotCount() / mSlots.Count : 1.0f;
		}

		/// <summary>
		/// The stored resources are left idle where they are.
		/// </summary>
		public void destroy()
		{
			foreach (StorageSlot slot in mSlots)
			{
				slot.destroy();
			}

			mSlots.Clear();
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			foreach (StorageSlot slot in mSlots)
			{
				slot.serialize(node, "storage-slot");
			}
		}

		public void deserialize(XmlNode node)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "storage-slot")
				{
					StorageSlot slot = new StorageSlot();
					slot.deserialize(child);
					mSlots.Add(slot);
				}
			}
		}
	}
}
