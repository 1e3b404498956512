using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace Planetbase
{
	// Connection representation in the game.
	public class Connection : Construction
	{
		public static Connection create(Module module1, Module module2)
		{
			Connection connection = new Connection(module1, module2);
			connection.init();
			connection.postInit();
			
			return connection;
		}
		
		// Create from XmlNode
		public static Connection create(Module module1, Module module2, XmlNode node)
		{
			// Loaded connections skip init(); deserialize restores state before postInit, and
			// onBuilt runs only when the saved state is Built.
			Connection connection = new Connection(module1, module2);
			
			connection.deserialize(node);
			
			connection.postInit();
			
			// onPlaced always runs; onBuilt additionally for built ones, which blocks the exterior
			// graph and enables nav nodes.
			if (connection.mState == BuildableState.Built) {
				connection.onPlaced();
				connection.onBuilt();
			}
			else {
				connection.onPlaced();
			}
			
			return connection;
		}
		
		// Create model for cable from module1 to module2 via the given reference position and reference direction.
		private void createCable(Vector3 refPosition, Vector3 refDirection, Vector3 pos1, Vector3 pos2)
		{
			Vector3 flatPos1 = new Vector3(pos1.x, 0.0f, pos1.z);
			Vector3 flatPos2 = new Vector3(pos2.x, 0.0f, pos2.z);
			float flatLength = (flatPos1 - flatPos2).magnitude;
			float halfFlatLength = flatLength * 0.5f;
			
			// RoundToInt can give zero parts for a flat length under half ModelLength, and
			// partLength then divides by zero; e.g. 7.0 gives 2 parts of 3.5.
			int numParts = Mathf.RoundToInt(flatLength / ModelLength);
			float partLength = flatLength / numParts;
			
			GameObject prefabCableJoint = ResourceList.getInstance().PrefabCableJoint;
			
			CombineInstance[] cableTiles = new CombineInstance[numParts];
			// Joints sit at every part boundary including both ends, so there is one more joint
			// than cable chunks.
			CombineInstance[] jointTiles = new CombineInstance[numParts + 1];
			
			Vector3[] localPositions = new Vector3[numParts + 1];
			Vector3[] globalPositions = new Vector3[numParts + 1];
			
			for (int i = 0; i <= numParts; i++) {
				localPositions[i] = new Vector3(0.0f, 0.0f, -halfFlatLength + i * partLength);
				globalPositions[i] = refPosition + refDirection * (-halfFlatLength + i * partLength);
			}
			
			for (int i = 0; i < numParts; i++) {
				cableTiles[i] = createCableChunk(ResourceList.getInstance().PrefabCable, refPosition, refDirection, localPositions[i], localPositions[i + 1],
				                                        globalPositions[i], globalPositions[i + 1]);
			}
			
			for (int i = 0; i <= numParts; i++) {
				jointTiles[i] = createCableJoint(prefabCableJoint, refPosition, refDirection, localPositions[i], globalPositions[i]);
			}
			
			Material materialChunk = ResourceList.getInstance().Materials.Cable;
			
			mObjectFloor = createCorridorObject(cableTiles, materialChunk, "DomeFloor", mModel, "Cable", 11);
			mObjectFloor.AddComponent<BoxCollider>();
			
			Material materialJoint = ResourceList.getInstance().Materials.Cable;
			
			mObjectBase = createCorridorObject(jointTiles, materialJoint, "DomeBase", mModel, "CableJoints", 11);
		}
		
		// Create model for a joint of cable.
		private CombineInstance createCableJoint(GameObject prefab, Vector3 refPosition, Vector3 refDirection, Vector3 pos, Vector3 worldPos)
		{
			pos.y = 0.0f;
			
			return createCorridorTile(prefab, pos);
		}
		
		// Create model for a chunk of cable.
		private CombineInstance createCableChunk(GameObject prefab, Vector3 refPosition, Vector3 refDirection, Vector3 pos1, Vector3 pos2, Vector3 worldPos1, Vector3 worldPos2)
		{
			float worldLength = (worldPos1 - worldPos2).magnitude;
			
			pos1.y = 0.0f;
			pos2.y = 0.0f;
			Vector3 rotation = Quaternion.LookRotation(pos2 - pos1).eulerAngles;
				
			return createCorridorTile(prefab, (pos1 + pos2) * 0.5f, rotation, new Vector3(1.0f, 1.0f, worldLength / ModelLength));
		}
		
		protected override void postInit()
		{
			base.postInit();
			
			string type = "Corridor";
			if (mLocation == Location.Exterior) {
				if (mConnectionType == ConnectionType.Regular) {
					type = "Path";
				}
				else {
					type = "Cable";
				}
			}
			
			// Initialize name for on-screen display
			mObject.name = "Connection " + mId + " (" + type + ")";
			
			// Disable physics on the model, since it doesn't need collision
			mModel.disablePhysics();
			
			updateTint();
		}
		
		// Create a game object from the combine instances using the given name,
		// tag (if any), material, parent and layer.
		private GameObject createCorridorObject(CombineInstance[] tiles, Material material, string tag, GameObject parent, string name, int layer)
		{
			GameObject gameObject = new GameObject();
			
			// Set the given tag, if any
			if (tag != null) {
				gameObject.tag = tag;
			}
			
			gameObject.transform.parent = parent.transform;
			gameObject.name = name;
			gameObject.layer = layer;
			
			if (tiles != null) {
				MeshFilter filter = gameObject.AddComponent<MeshFilter>();
				filter.mesh = createMesh();
				filter.mesh.CombineMeshes(tiles, true, true);
				MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
				renderer.material = material;
				
				mMaterials.add(renderer.material);
			}
			
			return gameObject;
		}
		
		// Create a game object from the prefab following the given settings (parent, tag, local position,
		// local rotation, local scale), named after the prefab with 'Prefab' removed.
		private GameObject createCorridorObject(GameObject prefab, GameObject parent, string tag, Vector3 localPosition, Vector3 localRotation = default(Vector3), Vector3 localScale = default(Vector3))
		{
			GameObject gameObject = GameObject.Instantiate(prefab);
			gameObject.transform.parent = parent.transform;
			gameObject.transform.localPosition = localPosition;
			gameObject.transform.localRotation = Quaternion.Euler(localRotation);
			gameObject.layer = 11;
			if (localScale != default(Vector3)) {
				gameObject.transform.localScale = localScale;
			}
			
			// Rename from prefab name
			gameObject.name = prefab.name.Replace("Prefab", string.Empty);
			
			// Set the given tag, if any
			if (tag != null) {
				gameObject.tag = tag;
			}
			
			return gameObject;
		}
		
		// Create a combine instance from the given prefab game object, at the position and with the rotation and scale given.
		private CombineInstance createCorridorTile(GameObject prefab, Vector3 position, Vector3 rotation = default(Vector3), Vector3 scale = default(Vector3))
		{
			CombineInstance combine = new CombineInstance();
			if (scale == default(Vector3)) {
				scale = Vector3.one;
			}
			combine.transform = Matrix4x4.TRS(position, Quaternion.Euler(rotation), scale);
			combine.mesh = prefab.GetComponent<MeshFilter>().sharedMesh;
			
			return combine;
		}
		
		// Calculate type of connection based on the two given modules
		private ConnectionType calculateConnectionType(Module module1, Module module2)
		{
			ConnectionType type = ConnectionType.Regular;
			
			// Not the same location and neither module has ModuleType.FlagAirlock?
			if (module1.getLocation() != module2.getLocation() && !module1.hasFlag(ModuleType.FlagAirlock) && !module2.hasFlag(ModuleType.FlagAirlock)) {
				type = ConnectionType.Cable;
			}
			
			// Both modules have ModuleType.FlagMine?
			if (module1.hasFlag(ModuleType.FlagMine) && module2.hasFlag(ModuleType.FlagMine)) {
				type = ConnectionType.Cable;
			}
			
			return type;
		}
		
		// Create navigation nodes in interior dome
		private void createNavigationNodes(Module module1, Module module2)
		{
			if (getLocation() == Location.Interior) {
				Vector3 floorPosition = getPosition() + Vector3.up * FloorHeight;
				Vector3 offset = mObject.transform.right * 0.4f;
				Vector3 direction = mObject.transform.forward;
				Vector3 begin = floorPosition - direction * mLength * 0.5f;
				Vector3 end = floorPosition + direction * mLength * 0.5f;
				// Outer nodes sit one unit inside each end, offset 0.4 left or right; inner nodes
				// sit three units in.
				Vector3 beginLeft = begin + direction + offset;
				Vector3 endLeft = end - direction + offset;
				Vector3 beginRight = begin + direction - offset;
				Vector3 endRight = end - direction - offset;
				
				// Find four closest dome nodes to map to corridor nodes
				NavigationNode nodeLeftBegin = module1.findClosestNavigationNode(beginLeft);
				NavigationNode nodeRightBegin = module1.findClosestNavigationNode(beginRight);
				NavigationNode nodeLeftEnd = module2.findClosestNavigationNode(endLeft);
				NavigationNode nodeRightEnd = module2.findClosestNavigationNode(endRight);
				// Nodes are added only when both left dome nodes exist, so mNavigationNodes holds
				// either zero or eight entries, in order: left begin/end/inner begin/inner end,
				// then the same on the right.
				if (nodeLeftBegin != null && nodeLeftEnd != null) {
					// Add nodes via which "crossing" connections will be handled.
					// This is necessary because a pedestrian who is on the far
					// side of the corridor won't necessarily know to cross over.
					addNode(beginLeft);
					addNode(endLeft);
					addNode(begin + direction * 3.0f + offset);
					addNode(end - direction * 3.0f + offset);
					addNode(beginRight);
					addNode(endRight);
					addNode(begin + direction * 3.0f - offset);
					addNode(end - direction * 3.0f - offset);

					NavigationNode.link(nodeLeftBegin, mNavigationNodes[0]);
					NavigationNode.link(nodeLeftBegin, mNavigationNodes[4]);
					// Skip the duplicate link when the same dome node is closest to both sides.
					if (nodeLeftBegin != nodeRightBegin && nodeRightBegin != null) {
						NavigationNode.link(nodeRightBegin, mNavigationNodes[0]);
						NavigationNode.link(nodeRightBegin, mNavigationNodes[4]);
					}

					NavigationNode.link(mNavigationNodes[2], mNavigationNodes[6]);
					NavigationNode.link(mNavigationNodes[3], mNavigationNodes[7]);

					NavigationNode.link(mNavigationNodes[0], mNavigationNodes[2]);
					NavigationNode.link(mNavigationNodes[1], mNavigationNodes[3]);
					// One-way links move left-side walkers from begin toward end and right-side
					// walkers the opposite way.
					NavigationNode.linkOneWay(mNavigationNodes[2], mNavigationNodes[3]);
					
					NavigationNode.link(mNavigationNodes[4], mNavigationNodes[6]);
					NavigationNode.link(mNavigationNodes[5], mNavigationNodes[7]);
					NavigationNode.linkOneWay(mNavigationNodes[7], mNavigationNodes[6]);

					NavigationNode.link(mNavigationNodes[1], nodeLeftEnd);
					NavigationNode.link(mNavigationNodes[5], nodeLeftEnd);
					if (nodeLeftEnd != nodeRightEnd && nodeRightEnd != null) {
						NavigationNode.link(mNavigationNodes[1], nodeRightEnd);
						NavigationNode.link(mNavigationNodes[5], nodeRightEnd);
					}
				}
			}
		}
		
		// Add a single gameplay navigation node at the given position
		private void addNode(Vector3 position)
		{
			NavigationNode node = NavigationGraph.getInterior().addNode(position);
			
			// Nodes start disabled; onBuilt enables them once the corridor exists.
			node.setEnabled(false);
			node.setTag(this);
			
			mNavigationNodes.Add(node);
		}
		private static Vector3 calculateConnectionPoint(Module module, Vector3 connectionPosition, float connectionRadius)
		{
			float radius = module.getRadius();
			// Distance along the center line to the chord of half-width connectionRadius: radius 5
			// and connectionRadius 3 give 4. A connectionRadius larger than radius yields NaN.
			float anotherSide = Mathf.Sqrt(radius * radius - connectionRadius * connectionRadius);
			
			Vector3 connectionDirection = connectionPosition - module.getPosition();
			connectionDirection.y = 0.0f;
			connectionDirection.Normalize();
			
			return module.getPosition() + connectionDirection * anotherSide;
		}
		
		/// <summary>
		/// A connection waits for builders only once both modules are built.
		/// </summary>
		public override bool isAwaitingBuilder() { return base.isAwaitingBuilder() && getModule1().isBuilt() && getModule2().isBuilt(); }
		public override bool isHighPriorityConstruction()
		{
			Module module1 = getModule1();
			Module module2 = getModule2();
			return (module1.isHighPriorityConstruction() || module1.isBuilt()) && (module2.isHighPriorityConstruction() || module2.isBuilt());
		}
		public override void destroy()
		{
			// Remove navigation nodes
			if (mLocation == Location.Interior) {
				// Interior nodes and the exterior blocker must both be removed here, or the graphs
				// keep dead entries.
				for (int i = 0; i < mNavigationNodes.Count; i++) {
					NavigationGraph.getInterior().removeMode(mNavigationNodes[i]);
				}
				
				// The blocker was only added in onBuilt, so it is removed only when built.
				if (isBuilt()) {
					setExteriorGraphBlocked(false);
				}
			}
			
			// Remove location from resources currently in corridor
			if (mObjectFloor != null && isBuilt() && getLocation() == Location.Interior) {
				Collider collider = mObjectFloor.GetComponent<Collider>();
				Resource.setResourcesLocation(collider, Location.Exterior);
			}
			
			base.destroy();
		}
		public override void end()
		{
			base.end();
			
			mMeshes.destroyAll();
			mMaterials.destroyAll();
		}
		public override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			
			// Save state of this connection
			XmlNode node = parent.LastChild;
			
			// Node with links
			XmlNode nodeLinks = Serialization.createNode(node, "links");
			// Links are written in module1, module2 order; loading relies on that order for
			// getModule1/getModule2.
			foreach (Construction construction in mLinks) {
				Serialization.serializeInt(nodeLinks, "id", construction.getId());
			}
		}
		
		public override Location getLocation() { return mLocation; }
		
		// Initialize from node in XML document
		public override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			
			mOxygenIndicator.setValue(Serialization.deserializeFloat(node["oxygen"]));
		}
		
		// Get name to display in UI
		public override string getName() { return StringList.get("connection"); }
		public override string getSubtitle() { return StringList.get("size_" + getSizeIndex()); }
		public override bool isLinkable() { return false; }
		public override Texture2D getIcon() { return ResourceList.getInstance().Icons.Connection; }
		
		// Get power generation
		public override int getPowerGeneration() { return getMaxPowerGeneration(); }
		/// <summary>
		/// Power is negative: consumption of 50 per whole meter, e.g. a 7.9 m connection uses 350.
		/// </summary>
		public override int getMaxPowerGeneration() { return -(PowerConsumptionPerMeter * (int)mLength); }
		
		// Get length of corridor
		public float getLength() { return mLength; }
		
		// Get half of the length of the connection
		public override float getLongRadius() { return mLength * 0.5f; }
		
		// Get radius of actions that can be performed by a repairer standing outside this connection from its center
		public override float getRepairRadius()
		{
			if (getLocation() == Location.Interior) {
				// Interior repairers can reach the whole length plus one unit from the center.
				return getLongRadius() + 1.0f;
			}
			return getRadius();
		}

		public Module getModule1()
		{
			if (mLinks.Count >= 1 && mLinks[0] is Module) {
				return (Module)mLinks[0];
			}
			
			return null;
		}
		
		public Module getModule2()
		{
			if (mLinks.Count >= 2 && mLinks[1] is Module) {
				return (Module)mLinks[1];
			}
			
			return null;
		}

		public override float distanceTo(Vector3 position)
		{
			Vector3 direction = mObject.transform.forward;
			Vector3 start = mObject.transform.position - mObject.transform.forward * mLength * 0.5f;
			Vector3 end = mObject.transform.position + mObject.transform.forward * mLength * 0.5f;

			// Projection of the point onto the axis, measured from start; inside 0..mLength uses
			// perpendicular distance, otherwise the nearer end.
			float distanceAlong = Vector3.Dot(position - start, direction);

			if (distanceAlong > 0.0f && distanceAlong < mLength) {
				return (start + direction * distanceAlong - position).magnitude;
			}

			return Mathf.Min((start - position).magnitude, (end - position).magnitude);
		}
		private void setExteriorGraphBlocked(bool blocked)
		{
			NavigationGraph exteriorNodes = NavigationGraph.getExterior();
			
			Vector3 direction = mObject.transform.forward;
			Vector3 start = getPosition() - direction * 0.5f * mLength;
			// Places mLength+3 evenly spaced blockers along the corridor, including both ends;
			// e.g. 6 m gives spots every 0.75 m.
			int numSpots = 2 + (int)mLength;
			for (int i = 0; i <= numSpots; i++) {
				float offset = (float)i / (float)numSpots;
				Vector3 spot = start + direction * offset * mLength;
				if (blocked) {
					// Remove must use the same spots and radius as add, so mLength and the radius
					// must not change in between.
					exteriorNodes.addBlocker(spot, getRadius() * 1.5f);
				}
				else {
					exteriorNodes.removeBlocker(spot, getRadius() * 1.5f);
				}
			}
		}
		public override void onBuilt()
		{
			base.onBuilt();
			
			if (mLocation == Location.Interior) {
				setExteriorGraphBlocked(true);

				for (int i = 0; i < mNavigationNodes.Count; i++) {
					mNavigationNodes[i].setEnabled(true);
				}

				updateLockVisibility();
				
				// Remove geometry of modules
				getModule1().removeGeometry(this);
				getModule2().removeGeometry(this);
			}
			
			initPowerDescription(getPowerGeneration(), 0.0f);
			
			// Set location of corridor for resources already in it
			if (getLocation() == Location.Interior && mObjectFloor != null) {
				Collider collider = mObjectFloor.GetComponent<Collider>();
				Resource.setResourcesLocation(collider, Location.Interior);
			}
		}
		
		// Get height above dome surface or terrain
		public override float getHeight()
		{
			if (getLocation() == Location.Exterior) {
				return getRadius() + 0.5f;
			}
			
			return getRadius() + 1.5f;
		}
		
		// Get interior volume
		public override float getVolume()
		{
			if (mLocation == Location.Interior) {
				float radius = getRadius();

				return Mathf.PI * mLength * radius * radius * 0.5f;
			}
			
			return 0.0f;
		}
		
		// Calculate cost
		public override ResourceAmounts calculateCost()
		{
			ResourceAmounts cost = new ResourceAmounts((string)null);
			
			// Interior corridors also cost bioplastic
			if (mLocation == Location.Interior) {
				cost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			}
			
			// All connections cost metal
			cost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);

			return cost;
		}

		// Called when lock state is toggled
		public override void updateLockVisibility()
		{
			if (mLocation == Location.Interior) {
				Module module1 = getModule1();
				Module module2 = getModule2();
				// Door shows if either this connection or the module is locked; the frame also
				// shows for ModuleType.FlagAirlock modules or a fully opaque top.
				setEndLockVisible(module1, mLocked || module1.isLocked(), mLocked || module1.isLocked() || module1.hasFlag(ModuleType.FlagAirlock) || mTopAlpha == 1.0f);
				setEndLockVisible(module2, mLocked || module2.isLocked(), mLocked || module2.isLocked() || module2.hasFlag(ModuleType.FlagAirlock) || mTopAlpha == 1.0f);
			}
		}

		// Set state of an end lock (end 1 = module1, end 2 = module2).
		// The door shows only when visible and locked, the frame whenever visible.
		public void setEndLockVisible(Module module, bool locked, bool visible)
		{
			// Any module other than module1 maps to end 1.
			int index = (module == getModule1()) ? 0 : 1;
			
			// mLocks are only set for interior corridors, so exterior ones do nothing here.
			if (mLocks[index] != null) {
				mLocks[index].SetActive(visible && locked);
				mFrames[index].SetActive(visible);
				
				// Navigation nodes at this end
				if (index < mNavigationNodes.Count && mNavigationNodes[index] != null) {
					mNavigationNodes[index].setEnabled(!locked);
					mNavigationNodes[index + 4].setEnabled(!locked);
				}
			}
		}
		
		// Set whether or not corridor can be opened/closed
		public override void setLocked(bool locked)
		{
			// Read before base.setLocked changes mLocked.
			bool stateChanged = (locked != mLocked);
			
			base.setLocked(locked);
			
			if (stateChanged) {
				updateLockVisibility();
			}
		}
		
		// Get radius
		public override float getRadius() { return mRadius; }
		
		// Get vector from center of the connection at floor level
		public override Vector3 getFloorPosition() { return mObject.transform.position + Vector3.up * FloorHeight; }
		
		// Get size index of this connection (based on the modules it connects)
		public int getSizeIndex() { return Mathf.Min(Mathf.Min(getModule1().getSizeIndex(), getModule2().getSizeIndex()), MaxSizeIndex); }

		// Get some position to try to walk through as a Visitor
		public override Vector3 getRandomWalkablePosition()
		{
			float relativeOffset = Random.Range(-0.35f, 0.35f);
			return getFloorPosition() + getTransform().forward * mLength * relativeOffset;
		}
		
		// Get position on path used by a pedestrian idling near this connection
		public override bool getIdlePosition(out Vector3 position)
		{
			position = getFloorPosition();
			
			// No idle positions in the smallest connections
			if (getSizeIndex() > 0) {
				float relativeOffset = Random.Range(-0.35f, 0.35f);
				position = getFloorPosition() + getTransform().forward * mLength * relativeOffset + getTransform().right * (Random.Range(0, 2) * 3.0f - 1.5f);
				
				return true;
			}
			
			return false;
		}
		
		// Check whether or not construction has the given flag
		public override bool hasFlag(int flag)
		{
			// Connections answer true only for ModuleType.FlagWalkable.
			if (flag == ModuleType.FlagWalkable) {
				return true;
			}
			
			return false;
		}
		
		// Get position to walk to when building with the given current position
		public override Vector3 getBuildTarget(Vector3 currentPosition, out Vector3 direction)
		{
			Vector3 position = getPosition();
			Vector3 right = getTransform().right;
			float radius = getRadius();
			Vector3 position1 = position + right * (radius + 0.75f);
			Vector3 position2 = position - right * (radius + 0.75f);
			// Builder stands beside the connection on the nearer side, 0.75 past its radius,
			// facing inward.
			if ((position1 - currentPosition).sqrMagnitude < (position2 - currentPosition).sqrMagnitude) {
				direction = -right;
				return position1;
			}

			direction = right;
			return position2;
		}

		// Get Y offset of sign above origin
		public override float getSignYOffset() { return getHeight() + 0.5f; }
		
		// Get sign size
		public override float getSignSize() { return 1.0f; }

		// Get whether or not construction can be disabled
		public override bool canBeDisabled() { return false; }
		
		// Calculate resources returned on recycling
		public override ResourceAmounts calculateRecycleAmounts()
		{
			// Only give back resources if this connection was already built
			if (isBuilt()) {
				// Refund equals full cost, and only for built connections.
				return calculateCost();
			}
			return new ResourceAmounts((string)null);
		}
		
		public override string getDescription()
		{
			string description = base.getDescription();
			
			// Extra information for debug display
			if (Singleton<DebugManager>.getInstance().showExtraDescriptionInfo()) {
				description += "Length: " + mLength + "\n";
			}
			
			return description;
		}
		
		// Called when hit by an impact
		public override void onImpact(ImpactType impactType)
		{
			base.onImpact(impactType);
			
			if (getLocation() == Location.Interior) {
				ParticleSystemData particleSystemData = Singleton<ParticleManager>.getInstance().create(ResourceList.getInstance().Particles.ShatterCorridor);
				GameObject gameObject = particleSystemData.getGameObject();
				gameObject.transform.localScale = new Vector3(getRadius(), getRadius(), getLongRadius());
				gameObject.transform.position = getPosition() - getTransform().forward * getLongRadius();
				gameObject.transform.rotation = getTransform().rotation;
				Singleton<ParticleManager>.getInstance().autoDelete(particleSystemData);
			}
		}

		public void checkEnabled()
		{
			if (!mEnabled) {
				// Re-enabled only when both ends are enabled; it never disables itself here.
				if (getModule1().isEnabled() && getModule2().isEnabled()) {
					setEnabled(true);
				}
			}
		}
		
		public static bool canLink(Module m1, Module m2)
		{
			if (m1.isDestroyed() || m2.isDestroyed()) {
				return false;
			}
			
			return canLink(m1, m2, m1.getPosition(), m2.getPosition());
		}

		// Return true if the given modules can be connected at a certain position.
		public static bool canLink(Module m1, Module m2, Vector3 position1, Vector3 position2)
		{
			// Two unlinked modules can't be connected once there are more than two constructions
			if (m1.getLinkCount() == 0 && m2.getLinkCount() == 0 && mConstructions.Count > 2) {
				return false;
			}
			
			// Exterior/interior separation checks
			if (getInteriorConstructionCount() > 1 && m1.getLocation() != m2.getLocation()) {
				if (m1.getLocation() == Location.Interior && m1.getLinkCount() == 0) {
					return false;
				}
				
				if (m2.getLocation() == Location.Interior && m2.getLinkCount() == 0) {
					return false;
				}
			}
			
			// Check complex flag
			if (m1.hasFlag(ModuleType.FlagDeadEnd) && m1.getInteriorLinkCount() >= 1 && !m2.getModuleType().isExterior()) {
				return false;
			}
			
			// Check complex flag
			if (m2.hasFlag(ModuleType.FlagDeadEnd) && m2.getInteriorLinkCount() >= 1 && !m1.getModuleType().isExterior()) {
				return false;
			}
			
			// Already connected: can't connect
			if (m1.isLinkedTo(m2)) {
				return false;
			}
			
			// Check the distance between the positions and the radii
			if ((position1 - position2).magnitude - m1.getRadius() - m2.getRadius() > MaxLength) {
				return false;
			}
			
			// Check for overlaps in the straight direction between the two modules
			if (!checkSweep(m1, m2, position1, position2)) {
				return false;
			}
			
			// Check reverse direction overlaps too
			if (!checkSweep(m2, m1, position1, position2)) {
				return false;
			}

			return true;
		}
		
		// Check for overlaps in the straight direction between the two modules
		private static bool checkSweep(Module m1, Module m2, Vector3 pos1, Vector3 pos2)
		{
			// Distance check
			Vector3 direction = (pos2 - pos1).normalized;
			// Sweep runs only across the gap between the two module edges, with half the smaller
			// radius.
			pos1 += direction * m1.getRadius();
			pos2 -= direction * m2.getRadius();
			float distance = (pos2 - pos1).magnitude;
			float radius = Mathf.Min(m1.getRadius(), m2.getRadius()) * 0.5f;

			// Shoot a sphere along to see if something is hit
			RaycastHit[] hits = Physics.SphereCastAll(pos1, radius, direction, distance, (1 << 12) | (1 << 22));
			if (hits != null) {
				foreach (RaycastHit hit in hits) {
					GameObject hitObject = hit.collider.gameObject.transform.root.gameObject;
					if (hitObject != m1.getGameObject() && hitObject != m2.getGameObject()) {
						return false;
					}
				}
			}

			return true;
		}
		
		// Return true if there are any built or awaiting connections at all
		public static bool any()
		{
			int numConstructions = mConstructions.Count;
			for (int i = 0; i < numConstructions; i++) {
				if (mConstructions[i] is Connection) {
					return true;
				}
			}

			return false;
		}
		
		// Return true if there are any built connections
		public static bool anyBuilt()
		{
			int numConstructions = mConstructions.Count;
			for (int i = 0; i < numConstructions; i++) {
				if (mConstructions[i] is Connection && mConstructions[i].isBuilt()) {
					return true;
				}
			}

			return false;
		}

		// Create a new, empty mesh instance
		private Mesh createMesh()
		{
			Mesh mesh = new Mesh();
			mesh.name = "Connection mesh";
			mMeshes.add(mesh);
			return mesh;
		}
		
		/// <summary>
		/// Constructor builds the whole model and nav setup in one pass; the order matters because
		/// later steps read mRadius, mLength and mObject's final transform.
		/// </summary>
		private Connection(Module module1, Module module2)
		{
			ResourceList resources = ResourceList.getInstance();
			mLocation = (module1.getLocation() == Location.Exterior || module2.getLocation() == Location.Exterior) ? Location.Exterior : Location.Interior;
			mLinks.Add(module1);
			mLinks.Add(module2);
			mConnectionType = calculateConnectionType(module1, module2);

			int size = Mathf.Min(module1.getSizeIndex(), module2.getSizeIndex());
			// Radius is capped at half the largest valid module size, so corridors between big
			// modules stay at the MaxSizeIndex width.
			float radius = Mathf.Min(Mathf.Min(module1.getRadius(), module2.getRadius()), Module.ValidSizes[MaxSizeIndex] * 0.5f);
			// Cables use a fixed 0.5 radius regardless of module size; regular connections are
			// half the smaller module radius.
			mRadius = (mConnectionType == ConnectionType.Regular) ? radius * 0.5f : 0.5f;

			// Add to adjacency table
			module1.addLink(this);
			// Links are added before the model is built; getModule1/getModule2 read mLinks[0] and
			// mLinks[1] in this same order.
			module2.addLink(this);

			// Calculate connection points
			Vector3 position1 = module1.getPosition();
			Vector3 position2 = module2.getPosition();
			Vector3 direction = position2 - position1;
			direction.y = 0.0f;
			direction.Normalize();

			// Each end point is where a corridor of radius mRadius meets the module's circle, not
			// the module edge on the center line.
			Vector3 point1 = calculateConnectionPoint(module1, module2.getPosition(), mRadius);
			Vector3 point2 = calculateConnectionPoint(module2, module1.getPosition(), mRadius);
			Vector3 offset = point2 - point1;

			// Calculate position as centered between the two points
			Vector3 localPosition = (point2 + point1) * 0.5f;
			
			// Length of corridor
			mLength = offset.magnitude;

			// Determine total length and length of corridor blocks
			int parts = (int)(mLength / ModelLength) + 1;
			// partLength is a scale factor, not meters: e.g. mLength 7.5 gives parts 3 and
			// partLength 7.5/9 = 0.833, so each rendered tile is 2.5 long and three tiles cover
			// exactly 7.5.
			float partLength = mLength / (parts * ModelLength);
			float renderedLength = ModelLength * partLength;
			float halfLength = mLength * 0.5f;
			
			if (mConnectionType == ConnectionType.Regular) {
				// Create model for exterior path
				if (mLocation == Location.Exterior) {
					Material materialPathBase = ResourceList.getInstance().Materials.Path;
					GameObject[] pathFloors = resources.PrefabPathFloor;
					int validSizeIndex = Mathf.Min(size, pathFloors.Length - 1);
					mModel = new GameObject();
					mModel.transform.parent = mObject.transform;
					mModel.name = "Connection Model";
					CombineInstance[] pathFloorTiles = new CombineInstance[parts];
					for (int i = 0; i < parts; i++) {
						Vector3 tilePos = new Vector3(0.0f, 0.0f, -halfLength + renderedLength * 0.5f + renderedLength * i);
						Vector3 tileScale = new Vector3(1.0f, 1.0f, partLength);
						pathFloorTiles[i] = createCorridorTile(pathFloors[validSizeIndex], tilePos, Vector3.zero, tileScale);
					}
					mObjectFloor = createCorridorObject(pathFloorTiles, materialPathBase, "DomeFloor", mModel, "PathFloor", 22);
					mObjectFloor.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; // Floor part doesn't cast shadows
					BoxCollider boxCollider = mObjectFloor.AddComponent<BoxCollider>();
					boxCollider.center = new Vector3(0.0f, 0.075f, 0.0f);
					boxCollider.size = new Vector3(mRadius * 2.0f, FloorHeight, mLength);
				}
				// Create model for interior corridor
				else {
					int validSizeIndex = Mathf.Min(size, resources.PrefabCorridorBase.Length - 1);
					GameObject corridorBase = resources.PrefabCorridorBase[validSizeIndex];
					GameObject corridorFloor = resources.PrefabCorridorFloor[validSizeIndex];
					GameObject corridorTranslucent = resources.PrefabCorridorTranslucent[validSizeIndex];
					GameObject corridorJoint = resources.PrefabCorridorJoint[validSizeIndex];
					GameObject corridorJointBase = resources.PrefabCorridorJointBase[validSizeIndex];
					GameObject corridorFrame = resources.PrefabCorridorFrame[validSizeIndex];
					GameObject corridorFrameBase = resources.PrefabCorridorFrameBase[validSizeIndex];

					// Animated tiles to be combined
					CombineInstance[] floorTilesAnimated = new CombineInstance[parts];
					// Sized for one base tile per part, parts-1 joint bases and two frame bases:
					// 2*parts+1 in total.
					CombineInstance[] baseTilesAnimated = new CombineInstance[parts * 2 + 1];
					// Sized for parts-1 joints plus two door frames: parts+1.
					CombineInstance[] opaqueTilesAnimated = new CombineInstance[parts + 1];

					mModel = new GameObject();
					mModel.transform.parent = mObject.transform;
					mModel.name = "Connection Model";

					int opaqueIndex = 0;
					int baseIndex = 0;
					for (int i = 0; i < parts; i++) {
						// Build local tile position
						Vector3 tilePos = new Vector3(0.0f, 0.0f, -halfLength + renderedLength * 0.5f + renderedLength * i);
						Vector3 tileScale = new Vector3(1.0f, 1.0f, partLength);

						// Add regular tile
						floorTilesAnimated[i] = createCorridorTile(corridorFloor, tilePos, Vector3.zero, tileScale);
						baseTilesAnimated[baseIndex++] = createCorridorTile(corridorBase, tilePos, Vector3.zero, tileScale);

						// Joints (other than by the doors)
						if (i > 0) {
							Vector3 tileJointPos = new Vector3(0.0f, 0.0f, -halfLength + renderedLength * i);
							opaqueTilesAnimated[opaqueIndex++] = createCorridorTile(corridorJoint, tileJointPos, Vector3.zero, tileScale);
							baseTilesAnimated[baseIndex++] = createCorridorTile(corridorJointBase, tileJointPos, Vector3.zero, tileScale);
						}
					}

					Vector3 frameRotation = new Vector3(0.0f, 180.0f, 0.0f);
					Vector3 posFrameBase1 = new Vector3(0.0f, 0.0f, -(halfLength - FloorHeight));
					Vector3 posFrameBase2 = new Vector3(0.0f, 0.0f, halfLength - FloorHeight);

					// Modules with ModuleType.FlagCylindricalBase push the frame 0.24 inward at their end; the same
					// positions are reused below for the locks and frames, so they stay aligned.
					if (module1.hasFlag(ModuleType.FlagCylindricalBase)) {
						posFrameBase1.z += 0.24f;
					}

					if (module2.hasFlag(ModuleType.FlagCylindricalBase)) {
						posFrameBase2.z -= 0.24f;
					}

					// Place door frames etc.
					opaqueTilesAnimated[opaqueIndex++] = createCorridorTile(corridorFrame, posFrameBase1, frameRotation);
					opaqueTilesAnimated[opaqueIndex++] = createCorridorTile(corridorFrame, posFrameBase2);
					baseTilesAnimated[baseIndex++] = createCorridorTile(corridorFrameBase, posFrameBase1, frameRotation);
					baseTilesAnimated[baseIndex++] = createCorridorTile(corridorFrameBase, posFrameBase2);
					
					Material materialOpaqueAnimated = ResourceList.getInstance().Materials.CorridorOpaque;
					Material materialBaseAnimated = ResourceList.getInstance().Materials.CorridorBase;
					mObjectFloor = createCorridorObject(floorTilesAnimated, materialBaseAnimated, "DomeFloor", mModel, "CorridorFloor", 12);
					mObjectFloor.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; // Floor part doesn't cast shadows
					mObjectBase = createCorridorObject(baseTilesAnimated, materialBaseAnimated, "DomeBase", mModel, "CorridorBase", 12);
					mObjectOpaque = createCorridorObject(opaqueTilesAnimated, materialOpaqueAnimated, "DomeOpaque", mModel, "CorridorOpaque", 11);

					GameObject prefabLock = ResourceList.getInstance().PrefabCorridorDoor;
					mLocks[0] = createCorridorObject(prefabLock, mModel, "Untagged", posFrameBase1, frameRotation);
					mLocks[1] = createCorridorObject(prefabLock, mModel, "Untagged", posFrameBase2);
					mFrames[0] = createCorridorObject(corridorFrame, mModel, "Untagged", posFrameBase1, frameRotation);
					mFrames[1] = createCorridorObject(corridorFrame, mModel, "Untagged", posFrameBase2);

					BoxCollider boxCollider = mObjectFloor.AddComponent<BoxCollider>();
					boxCollider.center = new Vector3(0.0f, 0.075f, 0.0f);
					boxCollider.size = new Vector3(mRadius * 2.0f, FloorHeight, mLength);

					mObjectTranslucent = createCorridorObject(corridorTranslucent, mModel, "DomeTranslucent", Vector3.zero, Vector3.zero, new Vector3(1.0f, 1.0f, mLength / 3.0f));
					// A per-connection material copy is needed because its texture scale depends
					// on this corridor's part count; it is tracked in mMaterials so end() destroys
					// it.
					Material materialTranslucent = GameObject.Instantiate(ResourceList.getInstance().Materials.CorridorTranslucent);
					mMaterials.add(materialTranslucent);
					// Texture tiles once per part along the corridor, matching the mLength/3 scale
					// of the translucent object.
					Vector2 translucentScale = new Vector2(1f, parts);
					materialTranslucent.mainTextureScale = translucentScale;
					materialTranslucent.SetTextureScale(ShaderProperty.NormalTexName, translucentScale);
					materialTranslucent.SetTextureScale(ShaderProperty.OpacityTexName, translucentScale);
					mObjectTranslucent.setMaterialRecursive(materialTranslucent);
					mObjectTranslucent.layer = 11;
				}
			}
			else {
				mModel = new GameObject();
				mModel.transform.parent = mObject.transform;
				mModel.name = "Connection Model";

				createCable(localPosition, direction, point1, point2);
			}

			// Vertical calc
			float dy = point2.y - point1.y;

			Vector3 flatOffset = new Vector3(offset.x, 0.0f, offset.z);
			// Vector3.Angle is unsigned (0 to 180), so the sign is restored from which module lies
			// further along x.
			float rotation = Vector3.Angle(new Vector3(0.0f, 0.0f, 1.0f), flatOffset);
			// Pitch is negated so a positive rise tilts the forward axis upward; cables skip this
			// tilt below.
			float offsetAngle = -Mathf.Atan2(dy, flatOffset.magnitude) * Mathf.Rad2Deg;
			if (position1.x > position2.x) {
				rotation = -rotation;
			}
			mObject.transform.rotation = Quaternion.Euler(new Vector3(0.0f, rotation, 0.0f));
			// Only regular connections pitch to follow height; cable chunks were already laid
			// flat.
			if (mConnectionType == ConnectionType.Regular) {
				mObject.transform.rotation *= Quaternion.Euler(new Vector3(offsetAngle, 0.0f, 0.0f));
			}

			mObject.transform.position = localPosition;

			// Exterior connections mark oxygen as -1, interior ones start empty at 0.
			mOxygenIndicator.setValue((mLocation == Location.Exterior) ? -1.0f : 0.0f);

			// Rotate interior modules that follow their connections
			if (mLocation == Location.Interior) {
				if (module1.hasFlag(ModuleType.FlagAutoRotate)) {
					module1.autoRotate(this);
				}
				if (module2.hasFlag(ModuleType.FlagAutoRotate)) {
					module2.autoRotate(this);
				}
			}

			// Remove trees & flatten
			module1.refreshProps();
			module2.refreshProps();
			
			TerrainGenerator generator = Singleton<TerrainGenerator>.getInstance();
			// Flattening stops one unit short of each end point, leaving the module ground
			// untouched; the width is 1.6 times the connection radius.
			generator.flatten(point1 + direction, point2 - direction, getRadius() * 1.6f, Singleton<TerrainGenerator>.getInstance().getFloorHeight());
			generator.clearArea(getPosition(), getLength() * 0.5f);

			// Navigation nodes must come after the transform is set, since they read mObject's
			// right/forward and position.
			createNavigationNodes(module1, module2);
			
			// Runs last so every mesh created above is in mMeshes.
			mModel.calculateSmoothMeshRecursive(mMeshes);
		}
		
		private const int MaxSizeIndex = 2;
		private const float FrameWidth = 0.6f;
		private const float FloorHeight = 0.15f;
		private const float MaxLength = 20.0f; // max length is straight distance between modules + this
		private const int PowerConsumptionPerMeter = 50;
		private const float ModelLength = 3.0f;

		private float mLength;
		private float mRadius;
		private Location mLocation;
		private ConnectionType mConnectionType;
		private List<NavigationNode> mNavigationNodes = new List<NavigationNode>();
		private GameObject[] mLocks = new GameObject[2];
		private GameObject[] mFrames = new GameObject[2];
		private ObjectList<Mesh> mMeshes = new ObjectList<Mesh>();
		private ObjectList<Material> mMaterials = new ObjectList<Material>();
	}
}
