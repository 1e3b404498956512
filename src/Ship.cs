using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Base for every ship: the colony ship and the landing ships. Each ship owns a root object
	/// with an audio source, registers itself on construction and leaves the registry in
	/// destroy(). The model is built by the subclasses under the root object.
	/// </summary>
	public abstract class Ship : Selectable
	{
		protected GameObject mObject;
		protected AudioSource mAudioSource;
		protected int mId;

		private static List<Ship> mShips = new List<Ship>();
		private static List<Ship> mPendingDestruction = new List<Ship>();

		/// <summary>
		/// The id drawn here is replaced by the saved one when the ship is loaded.
		/// </summary>
		protected Ship()
		{
			mObject = new GameObject();
			mObject.name = GetType().Name;
			mAudioSource = mObject.AddComponent<AudioSource>();
			mAudioSource.spatialBlend = 1.0f;
			mId = Singleton<IdGenerator>.getInstance().generate();
			mShips.Add(this);
		}

		/// <summary>
		/// Load path. Landing ships go through LandingShip.create, which rebuilds them after
		/// deserializing; other ships rebuild themselves in deserialize.
		/// </summary>
		public static Ship create(string typeName, XmlNode node)
		{
			Type type = Type.GetType("Planetbase." + typeName);
			if (type.IsSubclassOf(typeof(LandingShip)))
			{
				return LandingShip.create(typeName, node);
			}

			Ship ship = (Ship)Activator.CreateInstance(type);
			ship.deserialize(node);
			return ship;
		}

		public virtual void update(float timeStep)
		{
		}

		/// <summary>
		/// Tears down the scene side only; destroy() and destroyAll() handle the registry.
		/// </summary>
		protected virtual void end()
		{
			base.destroy();
			if (mSelected)
			{
				Selection.clear();
			}
			UnityEngine.Object.Destroy(mObject);
			mObject = null;
		}

		public override void destroy()
		{
			end();
			mShips.Remove(this);
		}

		/// <summary>
		/// For use inside update: the ship is destroyed at the end of updateAll.
		/// </summary>
		protected void destroyDeferred()
		{
			mPendingDestruction.Add(this);
		}

		public override bool isDestroyed()
		{
			return mObject == null;
		}

		public override GameObject getGameObject()
		{
			return mObject;
		}

		public override Vector3 getPosition()
		{
			return mObject.transform.position;
		}

		public Vector3 getDirection()
		{
			return mObject.transform.forward;
		}

		public override float getHeight()
		{
			return getRadius();
		}

		public override Texture2D getIcon()
		{
			return TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLandingPad>().getIcon();
		}

		public override Location getLocation()
		{
			return Location.Exterior;
		}

		public override int getId()
		{
			return mId;
		}

		/// <summary>
		/// Appends exactly one node to parent, which subclasses then extend through
		/// parent.LastChild.
		/// </summary>
		protected virtual void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, GetType().Name);
			Serialization.serializeInt(node, "id", mId);
			Serialization.serializeVector3(node, "position", mObject.transform.position);
			Serialization.serializeQuaternion(node, "orientation", mObject.transform.rotation);
		}

		protected virtual void deserialize(XmlNode node)
		{
			mId = Serialization.deserializeId(node["id"]);
			mObject.transform.position = Serialization.deserializeVector3(node["position"]);
			mObject.transform.rotation = Serialization.deserializeQuaternion(node["orientation"]);
		}

		/// <summary>
		/// The count is taken before the loop, and ships queued with destroyDeferred are destroyed
		/// after it, so no index shifts while iterating.
		/// </summary>
		public static void updateAll(float timeStep, int frameIndex)
		{
			int count = mShips.Count;
			for (int i = 0; i < count; ++i)
			{
				mShips[i].update(timeStep);
			}

			for (int i = 0; i < mPendingDestruction.Count; ++i)
			{
				mPendingDestruction[i].destroy();
			}
			mPendingDestruction.Clear();
		}

		public static void destroyAll()
		{
			for (int i = 0; i < mShips.Count; ++i)
			{
				mShips[i].end();
			}
			mShips.Clear();
			mPendingDestruction.Clear();
		}

		public static void serializeAll(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			for (int i = 0; i < mShips.Count; ++i)
			{
				if (!mShips[i].isDestroyed())
				{
					mShips[i].serialize(node, "ship");
				}
			}
		}

		public static void deserializeAll(XmlNode node)
		{
			foreach (XmlNode shipNode in node.ChildNodes)
			{
				if (shipNode.Name == "ship")
				{
					create(Serialization.deserializeType(shipNode), shipNode);
				}
			}
		}

		public static Ship find(GameObject gameObject)
		{
			for (int i = 0; i < mShips.Count; ++i)
			{
				if (mShips[i].mObject == gameObject)
				{
					return mShips[i];
				}
			}
			return null;
		}

		public static Ship find(int id)
		{
			for (int i = 0; i < mShips.Count; ++i)
			{
				if (mShips[i].mId == id)
				{
					return mShips[i];
				}
			}
			return null;
		}

		public static T getFirstOfType<T>() where T : Ship
		{
			for (int i = 0; i < mShips.Count; ++i)
			{
				T ship = mShips[i] as T;
				if (ship != null)
				{
					return ship;
				}
			}
			return null;
		}

		public static int getCountOfType<T>() where T : Ship
		{
			int count = 0;
			for (int i = 0; i < mShips.Count; ++i)
			{
				if (mShips[i] is T)
				{
					++count;
				}
			}
			return count;
		}
	}
}
