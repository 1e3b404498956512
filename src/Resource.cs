using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// A unit of a resource type in the world, with its model. The static side keeps every
	/// resource, finds them for the AI and counts them; inmaterial types (coins) are only counted,
	/// never created as objects.
	/// </summary>
	public class Resource : Selectable
	{
		public enum State
		{
			/// <summary>On the floor, free to be taken.</summary>
			Idle,
			/// <summary>Carried by a character, or put down by one that still owns it.</summary>
			Loaded,
			/// <summary>In a storage slot of a storage module.</summary>
			Stored,
			/// <summary>Held in a component's ResourceContainer.</summary>
			Embedded,
			/// <summary>Delivered to a construction, which uses it up as it is built.</summary>
			Used
		}

		private const int NoTrader = -1;
		private const int FloorLayerMask = Constants.LayerMaskTerrain | Constants.LayerMaskInteriorFloors | Constants.LayerMaskExteriorFloors;
		/// <summary>
		/// Distance added to resources in the other location when looking for the nearest one.
		/// </summary>
		private const float OtherLocationPenalty = 20.0f;

		private static List<Resource> mResources = new List<Resource>();
		private static Dictionary<GameObject, Resource> mResourceDictionary = new Dictionary<GameObject, Resource>();
		private static ResourceAmounts mInmaterialAmounts = new ResourceAmounts();

		private int mId;
		private ResourceType mResourceType;
		private ResourceSubtype mSubtype;
		private State mState = State.Idle;
		private Location mLocation;
		private int mTraderId = NoTrader;
		private GameObject mObject;
		private GameObject mModel;
		private StorageSlot mStorageSlot;
		private ResourceContainer mContainer;

		private Resource()
		{
		}

		public static Resource create(ResourceType resourceType, Vector3 position, Location location)
		{
			return create(resourceType, ResourceSubtype.None, position, location);
		}

		public static Resource create(ResourceType resourceType, ResourceSubtype subtype, Vector3 position, Location location)
		{
			Resource resource = new Resource();
			resource.mId = Singleton<IdGenerator>.getInstance().generate();
			resource.mResourceType = resourceType;
			resource.mSubtype = subtype;
			resource.mLocation = location;
			resource.createObject();
			resource.setPosition(position);
			return resource;
		}

		public static Resource create(XmlNode node)
		{
			Resource resource = new Resource();
			resource.deserialize(node);
			return resource;
		}

		private void createObject()
		{
			mObject = new GameObject();
			mObject.name = mResourceType.GetType().Name;
			mModel = instantiateModel(mResourceType.getModel());
			mObject.setLayerRecursive(Constants.LayerResources);

			mResourceDictionary.Add(mObject, this);
			mResources.Add(this);
		}

		private GameObject instantiateModel(GameObject prefab)
		{
			GameObject model = Object.Instantiate(prefab);
			model.transform.SetParent(mObject.transform, false);
			model.SetActive(true);
			return model;
		}

		public override void destroy()
		{
			base.destroy();
			takeOut();
			if (mSelected)
			{
				Selection.clear();
			}

			mResourceDictionary.Remove(mObject);
			mResources.Remove(this);
			Object.Destroy(mObject);
			mObject = null;
			mModel = null;
		}

		public override bool isDestroyed()
		{
			return mObject == null;
		}

		// Selectable
		public override string getName()
		{
			return mResourceType.getName();
		}

		public override string getSubtitle()
		{
			if (mSubtype != ResourceSubtype.None)
			{
				return StringList.get("resource_subtype_" + Util.camelCaseToLowercase(mSubtype.ToString()));
			}

			return base.getSubtitle();
		}

		public override Texture2D getIcon()
		{
			return mResourceType.getIcon();
		}

		public override GameObject getGameObject()
		{
			return mObject;
		}

		public override GameObject getSelectionModel()
		{
			return mModel;
		}

		public override Vector3 getPosition()
		{
			return mObject.transform.position;
		}

		public override float getHeight()
		{
			return mResourceType.getSize().y;
		}

		public override float getRadius()
		{
			Vector3 size = mResourceType.getSize();
			return Mathf.Max(size.x, size.z) * 0.5f;
		}

		public override Location getLocation()
		{
			return mLocation;
		}

		public override int getId()
		{
			return mId;
		}

		public ResourceType getResourceType()
		{
			return mResourceType;
		}

		public ResourceSubtype getSubtype()
		{
			return mSubtype;
		}

		public bool hasFlag(int flag)
		{
			return mResourceType.hasFlag(flag);
		}

		public void setState(State state)
		{
			mState = state;
		}

		public void setPosition(Vector3 position)
		{
			mObject.transform.position = position;
		}

		public void setRotation(Quaternion rotation)
		{
			mObject.transform.rotation = rotation;
		}

		public void setLocation(Location location)
		{
			mLocation = location;
		}

		/// <summary>
		/// Interior when inside a built interior module or over an interior floor (corridors),
		/// exterior otherwise.
		/// </summary>
		public void reassessLocation()
		{
			bool interior = findInteriorFloor() != null;
			Module module = Module.findClosest(getPosition());
			if (module != null && module.isBuilt() && module.getLocation() == Location.Interior)
			{
				Vector3 offset = getPosition() - module.getPosition();
				offset.y = 0.0f;
				interior |= offset.magnitude < module.getRadius();
			}
			mLocation = interior ? Location.Interior : Location.Exterior;
		}

		/// <summary>
		/// The interior floor collider right under the resource, or null.
		/// </summary>
		private Collider findInteriorFloor()
		{
			RaycastHit hit;
			if (Physics.Raycast(new Ray(getPosition() + Vector3.up, Vector3.down), out hit, 2.0f, Constants.LayerMaskInteriorFloors))
			{
				return hit.collider;
			}

			return null;
		}

		// Carrying
		/// <summary>
		/// Picked up by a character: taken out of its storage slot or container first.
		/// </summary>
		public void load()
		{
			takeOut();
			mState = State.Loaded;
		}

		/// <summary>
		/// Takes it out of its storage slot or container, if it is in one.
		/// </summary>
		private void takeOut()
		{
			if (mStorageSlot != null)
			{
				StorageSlot slot = mStorageSlot;
				mStorageSlot = null;
				slot.removeResource(this);
			}
			if (mContainer != null)
			{
				mContainer.remove(this);
			}
		}

		public void attach(Transform parent)
		{
			mObject.transform.SetParent(parent, false);
			mObject.transform.localPosition = Vector3.zero;
			mObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}

		public void detach()
		{
			mObject.transform.parent = null;
		}

		/// <summary>
		/// Puts the resource upright on the floor under it and sets its state.
		/// </summary>
		public void drop(State state)
		{
			mState = state;
			Vector3 floorPosition;
			if (PhysicsUtil.findFloor(getPosition() + Vector3.up, out floorPosition, FloorLayerMask))
			{
				setPosition(floorPosition);
			}
			setRotation(Quaternion.Euler(0.0f, mObject.transform.eulerAngles.y, 0.0f));
			mObject.setLayerRecursive(Constants.LayerResources);
		}

		/// <summary>
		/// Called by StorageSlot.addResource: placed on top of the slot's stack.
		/// </summary>
		public void store(StorageSlot slot)
		{
			mStorageSlot = slot;
			mState = State.Stored;
			setPosition(slot.getPosition() + Vector3.up * slot.getHeight());
			setRotation(Quaternion.Euler(0.0f, mObject.transform.eulerAngles.y, 0.0f));
			mObject.setLayerRecursive(Constants.LayerResources);
		}

		/// <summary>
		/// Called while the storage is destroyed, so it leaves the slot's list alone; the resource
		/// drops idle.
		/// </summary>
		public void removeFromStorage()
		{
			mStorageSlot = null;
			drop(State.Idle);
		}

		/// <summary>
		/// Called by ResourceContainer: embedded resources are hidden at the container's parent,
		/// and become idle and visible again when taken out.
		/// </summary>
		public void setContainer(ResourceContainer container)
		{
			mContainer = container;
			mState = container != null ? State.Embedded : State.Idle;
			mObject.SetActive(container == null);
			if (container != null)
			{
				setPosition(container.getParent().getPosition());
			}
		}

		public ResourceContainer getContainer()
		{
			return mContainer;
		}

		public bool isEmbedded()
		{
			return mContainer != null;
		}

		/// <summary>
		/// Switches to the type's unpacked model (an open meal or drink), placed at position, and
		/// detaches from the carrier.
		/// </summary>
		public void unpack(Vector3 position, Quaternion rotation)
		{
			detach();
			GameObject unpackedModel = mResourceType.getUnpackedModel(mSubtype);
			if (unpackedModel != null)
			{
				Object.Destroy(mModel);
				mModel = instantiateModel(unpackedModel);
			}
			setPosition(position);
			setRotation(rotation);
		}

		// Trading
		public bool isTraded()
		{
			return mTraderId != NoTrader;
		}

		public int getTraderId()
		{
			return mTraderId;
		}

		/// <summary>
		/// Reserves one unit of the type for the ship. Inmaterial types are paid from the counts
		/// when the trade is done, so they need no reservation.
		/// </summary>
		public static bool markForTrading(ResourceType resourceType, MerchantShip ship)
		{
			if (resourceType.isInmaterial())
			{
				return true;
			}

			foreach (Resource resource in mResources)
			{
				if (resource.mResourceType == resourceType && resource.isTradeable())
				{
					resource.mTraderId = ship.getId();
					return true;
				}
			}

			return false;
		}

		public static void unmarkForTrading(int traderId, ResourceType resourceType)
		{
			foreach (Resource resource in mResources)
			{
				if (resource.mTraderId == traderId && resource.mResourceType == resourceType)
				{
					resource.mTraderId = NoTrader;
					return;
				}
			}
		}

		// Availability
		/// <summary>
		/// Idle or stored, or held by a component that does not consume its type (its products, or
		/// the contents of a storage component).
		/// </summary>
		private bool isAvailable()
		{
			if (mContainer != null)
			{
				List<ResourceType> consumption = getContainerComponentType().getResourceConsumption();
				return consumption == null || !consumption.Contains(mResourceType);
			}

			return mState == State.Idle || mState == State.Stored;
		}

		private bool isTradeable()
		{
			return isAvailable() && !isTraded();
		}

		/// <summary>
		/// Idle on the floor, or a component's product; not what is already stored.
		/// </summary>
		private bool isStorable()
		{
			if (mContainer != null)
			{
				List<ResourceType> storedResources = getContainerComponentType().getStoredResources();
				return isAvailable() && (storedResources == null || !storedResources.Contains(mResourceType));
			}

			return mState == State.Idle;
		}

		private ComponentType getContainerComponentType()
		{
			return ((ConstructionComponent)mContainer.getParent()).getComponentType();
		}

		/// <summary>
		/// Exterior resources only while going outside is allowed and the spot can be walked to.
		/// </summary>
		private bool isReachable()
		{
			return mLocation != Location.Exterior || (Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed() && NavigationGraph.isExteriorLocationReachable(getPosition()));
		}

		/// <summary>
		/// Available, not targeted by anybody else and reachable.
		/// </summary>
		private bool isFreeFor(Character character)
		{
			return getPotentialUserCount(character) == 0 && isReachable();
		}

		// Searches
		/// <summary>
		/// Nearest resource meeting the condition; with a known location, resources elsewhere count
		/// as OtherLocationPenalty further away.
		/// </summary>
		private static Resource findNearest(Vector3 position, Location location, System.Predicate<Resource> condition)
		{
			Resource nearestResource = null;
			float nearestDistance = float.MaxValue;
			foreach (Resource resource in mResources)
			{
				if (condition(resource))
				{
					float distance = (resource.getPosition() - position).magnitude;
					if (location != Location.Unknown && resource.mLocation != location)
					{
						distance += OtherLocationPenalty;
					}
					if (distance < nearestDistance)
					{
						nearestResource = resource;
						nearestDistance = distance;
					}
				}
			}

			return nearestResource;
		}

		/// <summary>
		/// The nearest resource of the type that the character can take for use. In an emergency
		/// resources marked for trading are taken too.
		/// </summary>
		public static Resource findAvailable(Character character, Vector3 position, Location location, ResourceType resourceType, bool emergency)
		{
			return findNearest(position, location, resource => resource.mResourceType == resourceType && resource.isAvailable() && (emergency || !resource.isTraded()) && resource.isFreeFor(character));
		}

		/// <summary>
		/// The nearest resource lying on the floor.
		/// </summary>
		public static Resource findNearest(Vector3 position, Resource excludeResource)
		{
			return findNearest(position, Location.Unknown, resource => resource != excludeResource && resource.mState == State.Idle);
		}

		/// <summary>
		/// The nearest resource to take to storage: lying on the floor or a component's product.
		/// </summary>
		public static Resource findStorable(Character character)
		{
			return findNearest(character.getPosition(), character.getLocation(), resource => !resource.isTraded() && resource.isStorable() && resource.isFreeFor(character));
		}

		/// <summary>
		/// As findStorable, for one type; includeStored also takes it out of storage modules (to
		/// move it to its storage component).
		/// </summary>
		public static Resource findStorable(Character character, ResourceType resourceType, bool includeStored)
		{
			return findNearest(character.getPosition(), character.getLocation(), resource => resource.mResourceType == resourceType && !resource.isTraded() && (resource.isStorable() || (includeStored && resource.mState == State.Stored)) && resource.isFreeFor(character));
		}

		/// <summary>
		/// The nearest resource marked for trading that still has to be taken to its ship.
		/// </summary>
		public static Resource findTraded(Character character)
		{
			return findNearest(character.getPosition(), character.getLocation(), resource => resource.isTraded() && resource.isAvailable() && resource.isFreeFor(character));
		}

		public static Resource find(GameObject gameObject)
		{
			Resource resource;
			mResourceDictionary.TryGetValue(gameObject, out resource);
			return resource;
		}

		public static Resource find(int id)
		{
			foreach (Resource resource in mResources)
			{
				if (resource.mId == id)
				{
					return resource;
				}
			}

			return null;
		}

		/// <summary>
		/// Sets the location of the resources (not the carried ones) within radius of position,
		/// measured flat.
		/// </summary>
		public static void setResourcesLocation(Vector3 position, float radius, Location location)
		{
			foreach (Resource resource in mResources)
			{
				Vector3 offset = resource.getPosition() - position;
				offset.y = 0.0f;
				if (resource.mState != State.Loaded && offset.magnitude <= radius)
				{
					resource.mLocation = location;
				}
			}
		}

		/// <summary>
		/// Sets the location of the resources (not the carried ones) standing on the floor
		/// collider.
		/// </summary>
		public static void setResourcesLocation(Collider collider, Location location)
		{
			foreach (Resource resource in mResources)
			{
				if (resource.mState != State.Loaded && resource.findInteriorFloor() == collider)
				{
					resource.mLocation = location;
				}
			}
		}

		// Counts
		public static void addInmaterialResource(ResourceAmount resourceAmount)
		{
			mInmaterialAmounts.add(resourceAmount);
		}

		public static void removeInmaterialResource(ResourceAmount resourceAmount)
		{
			mInmaterialAmounts.remove(resourceAmount.getResourceType(), resourceAmount.getAmount());
		}

		/// <summary>
		/// Every resource in the colony, inmaterial counts included.
		/// </summary>
		public static ResourceAmounts getTotalAmounts()
		{
			return calculateCounts(resource => true);
		}

		/// <summary>
		/// Resources that can still be used: not delivered to constructions, not a component's
		/// inputs, not marked for trading.
		/// </summary>
		public static ResourceAmounts calculateUsableCounts()
		{
			return calculateCounts(resource => (resource.isAvailable() || resource.mState == State.Loaded) && !resource.isTraded());
		}

		/// <summary>
		/// Resources that markForTrading can reserve, inmaterial counts included.
		/// </summary>
		public static ResourceAmounts calculateTradeableCounts()
		{
			return calculateCounts(resource => resource.isTradeable());
		}

		private static ResourceAmounts calculateCounts(System.Predicate<Resource> condition)
		{
			ResourceAmounts amounts = new ResourceAmounts();
			foreach (Resource resource in mResources)
			{
				if (condition(resource))
				{
					amounts.add(resource.mResourceType, 1);
				}
			}
			amounts.add(mInmaterialAmounts);

			return amounts;
		}

		public static int getCountOfType(ResourceType resourceType)
		{
			int count = mInmaterialAmounts.getAmount(resourceType);
			foreach (Resource resource in mResources)
			{
				if (resource.mResourceType == resourceType)
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Index in resourceTypes of the type the colony has most of; 0 for the first on a tie.
		/// </summary>
		public static int getHighestCountResourceIndex(List<ResourceType> resourceTypes)
		{
			ResourceAmounts totalAmounts = getTotalAmounts();
			int highestIndex = 0;
			for (int i = 1; i < resourceTypes.Count; ++i)
			{
				if (totalAmounts.getAmount(resourceTypes[i]) > totalAmounts.getAmount(resourceTypes[highestIndex]))
				{
					highestIndex = i;
				}
			}

			return highestIndex;
		}

		// Lifetime
		/// <summary>
		/// Resources tick once every 64 frames (by the low six bits of the id): a trading mark is
		/// dropped once its ship has gone.
		/// </summary>
		public static void updateAll(float timeStep, int frameIndex)
		{
			foreach (Resource resource in mResources)
			{
				if ((resource.mId & 63) == frameIndex && resource.isTraded() && Ship.find(resource.mTraderId) == null)
				{
					resource.mTraderId = NoTrader;
				}
			}
		}

		public static void destroyAll()
		{
			foreach (Resource resource in mResources.ToArray())
			{
				resource.destroy();
			}

			mResources.Clear();
			mResourceDictionary.Clear();
			mInmaterialAmounts = new ResourceAmounts();
		}

		// Serialization
		/// <summary>
		/// Writes the resources not held by a storage slot or a container (those save them) and
		/// the inmaterial counts.
		/// </summary>
		public static void serializeAll(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			foreach (Resource resource in mResources)
			{
				if (resource.mStorageSlot == null && resource.mContainer == null)
				{
					resource.serialize(node, "resource");
				}
			}
			mInmaterialAmounts.serialize(node, "inmaterial-resources");
		}

		public static void deserializeAll(XmlNode node)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "resource")
				{
					create(child);
				}
			}
			mInmaterialAmounts.deserialize(node["inmaterial-resources"]);
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			Serialization.serializeString(node, "resource-type", mResourceType.GetType().Name);
			Serialization.serializeInt(node, "id", mId);
			Serialization.serializeEnum(node, "subtype", mSubtype);
			Serialization.serializeEnum(node, "state", mState);
			Serialization.serializeInt(node, "location", (int)mLocation);
			Serialization.serializeInt(node, "trader-id", mTraderId);
			Serialization.serializeVector3(node, "position", getPosition());
			Serialization.serializeQuaternion(node, "orientation", mObject.transform.rotation);
		}

		private void deserialize(XmlNode node)
		{
			mResourceType = ResourceTypeList.find(Serialization.deserializeString(node["resource-type"]));
			mId = Serialization.deserializeId(node["id"]);
			mSubtype = Serialization.deserializeEnum<ResourceSubtype>(node["subtype"]);
			mState = Serialization.deserializeEnum<State>(node["state"]);
			mLocation = (Location)Serialization.deserializeInt(node["location"]);
			mTraderId = Serialization.deserializeInt(node["trader-id"]);
			createObject();
			setPosition(Serialization.deserializeVector3(node["position"]));
			setRotation(Serialization.deserializeQuaternion(node["orientation"]));
		}
	}
}
