using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	//  Class:  Module
    // 
	//  A module object that represents either an exterior construction like a mining
	//  structure or a solar panel array, or an interior construction like the control
	//  center or dormitory.
	// 
	public class Module : Construction
	{
	#region Public
		// Enum:    Category
		//
		// Identifies the different module categories.
		//
		public enum Category {
			// ID identifying airlock modules.
			Airlock,

			// ID identifying a mine (ore generation module).
			Mine,

			// ID identifying a storage module.
			Storage,

			// ID identifying a storage container, which is a component that has one or more colors of
			// resources stored in it.
			StorageComponentContaner,

			// ID identifying a power storage module.
			PowerStorage,

			// ID identifying a water storage module.
			WaterStorage,

			// ID identifying a lightning rod module.
			LightningRod,

			// The number of categories; also used for modules that belong to none.
			Count,
		};			

		// Constant:    CrossLayoutCenterSpacing.
		public const float CrossLayoutCenterSpacing = 0.25f;

		// Constant:    CrossLayoutEdgeSpacing
		public const float CrossLayoutEdgeSpacing = 1f;

		// Constant:    FloorHeight
		public const float FloorHeight = 0.2f;

		// Constant:    FoundationSize.
		public const float FoundationSize = 2f;

		// Constant:    FlattenSize
		public const float FlattenSize = 1.5f;

		// Constant:    MinSeparation
		protected const float MinSeparation = 9f;

		// Field:       ValidSizes
		public static readonly float[] ValidSizes = {
			7.5f,
			10f,
			12.5f,
			15f,
			17.5f,
		};

		// Function:    create
		// static
		// 
		// Creates a new <Module> at the given position with the given size index and <ModuleType>.
		//
		// Parameters:
		//     position     - The <Module's> starting position.
		//     sizeIndex    - The index of the size to use.
		//     moduleType   - The <ModuleType> to use to build the type.
		//
		// Returns:
		//     The new <Module>.
		//
		// See Also:
		//     <ModuleType>
		public static Module create(Vector3 position, int sizeIndex, ModuleType moduleType)
		{
			Module module = new Module();
			module.init(position, sizeIndex, moduleType);
			module.postInit();
			return module;
		}

		// Function:    create
		// static
		//
		// Builds a new <Module> from an Xml node.
		//
		// Parameters:
		//     node     - The Xml node describing the <Module>.
		//
		// Returns:
		//     The new <Module>.
		public static Module create(XmlNode node)
		{
			Module module = new Module();
			module.deserialize(node);
			module.postInit();
			// A loaded module that was already built must get onPlaced first, because that creates
			// its navigation nodes, and then onBuilt, which enables them.
			if (module.mState == BuildableState.Built) {
				module.onPlaced();
				module.onBuilt();
			}
			else {
				module.onPlaced();
			}
			return module;
		}	

		// Function:    init
		//
		// Initialize the <Module> with the given position, size, and type.
		//
		// Parameters:
		//     position     - The initial position of the <Module> object
		//     sizeIndex    - The size of the <Module>
		//     moduleType   - The type of the module, which controls much of the <Module's>  behavior.
		public void init(Vector3 position, int sizeIndex, ModuleType moduleType)
		{
			base.init();
			// Every module sits on the terrain floor height, whatever y the caller passed.
			position.y = Singleton<TerrainGenerator>.getInstance().getFloorHeight();
			mObject.transform.position = position;
			mObject.name = "Module" + mId;
			mModuleType = moduleType;
			// The yaw is random. Ring nodes, mine entrances and drop points all follow this
			// rotation.
			mObject.transform.localRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);            
			mSizeIndex = sizeIndex;
			createIndicators();
			// Exterior modules show -1 for oxygen; interior modules start at 0.
			mOxygenIndicator.setValue((getLocation() == Location.Exterior) ? -1f : 0f);
			if (mModuleType.getWaterStorageCapacity(getSizeFactor()) > 0) {
				mWaterStorageIndicator.setValue(0f);
			}
			if (hasFlag(ModuleType.FlagAntiMeteorLaser)) {
				mLaserChargeIndicator.setValue(0f);
			}
			if (mModuleType.getPowerStorageCapacity(getSizeFactor()) > 0f) {
				mPowerStorageIndicator.setValue(0f);
			}
		}

		// Function:    postInit
		protected override void postInit()
		{
			base.postInit();
			createModels(mModuleType);
			mObject.name = "Module " + mId + " (" + mModuleType.getName() + ")";
			updatePowerGeneration();
			updateWaterGeneration();
			updateScanAnimation(0f);
			mAmbientSound = SoundList.getInstance().getModuleSound(mModuleType, ModuleAction.Ambient);
			if (mObjectMobile != null) {
				mObjectMobile.transform.localRotation = mMobileRotation;
			}
			// Registers the module in the static lists. destroy removes it again, so these two
			// must stay paired.
			Module.Category category = getCategory();
			if (category != Module.Category.Count) {
				if (mModuleCategories[(int)category] == null) {
					mModuleCategories[(int)category] = new List<Module>();
				}
				mModuleCategories[(int)category].Add(this);
			}
			Module.mModules.Add(this);

			mRepairRadius = getRadius() + 1f;

            if (getLocation() == Location.Exterior)
            {
                // Exterior modules with a static dome use the mesh's x-extent plus 1 as the repair
                // radius instead of the module radius plus 1.
                GameObject static_dome_game_object = GameObjectExtensions.findTaggedObject(mModel, "DomeStatic");
                if (static_dome_game_object != null)
                {
                    mRepairRadius = static_dome_game_object.GetComponentInChildren<MeshFilter>().sharedMesh.bounds.extents.x + 1f;
                }
            }
		}

		// Function:    serialize
		//
		// Writes the module type, size, mobile rotation, resource storage and indicator values
		// into the node added by the base class.
		public override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			XmlNode moduleNode = parent.LastChild;
			Serialization.serializeString(moduleNode, "module-type", mModuleType.GetType().Name);
			Serialization.serializeFloat(moduleNode, "size-index", mSizeIndex);
			if (mObjectMobile != null) {
				Serialization.serializeQuaternion(moduleNode, "mobile-rotation", mObjectMobile.transform.localRotation);
			}
			if (mResourceStorage != null) {
				mResourceStorage.serialize(moduleNode, "resource-storage");
			}
			if (mProductionProgressIndicator != null) {
				Serialization.serializeFloat(moduleNode, "production-progress", mProductionProgressIndicator.getValue());
			}
			if (mPowerStorageIndicator != null) {
				Serialization.serializeFloat(moduleNode, "power-storage", mPowerStorageIndicator.getValue());
			}
			if (mWaterStorageIndicator != null) {
				Serialization.serializeFloat(moduleNode, "water-storage", mWaterStorageIndicator.getValue());
			}
			if (mLaserChargeIndicator != null) {
				Serialization.serializeFloat(moduleNode, "laser-charge", mLaserChargeIndicator.getValue());
			}
		}

		// Function:    deserialize
		//
		// Reads the module type, size, mobile rotation, resource storage and indicator values
		// from the given node.
		public override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			mSizeIndex = Serialization.deserializeInt(node["size-index"]);
			// The module type is found by its class name, which is what serialize writes.
			mModuleType = TypeList<ModuleType, ModuleTypeList>.find(Serialization.deserializeString(node["module-type"]));
			// Indicators depend on the module type's flags and capacities, so they can only be
			// created after mModuleType and mSizeIndex are read.
			createIndicators();
			XmlNode mobileRotationNode = node["mobile-rotation"];
			if (mobileRotationNode != null) {
				mMobileRotation = Serialization.deserializeQuaternion(mobileRotationNode);
			}
			XmlNode resourceStorageNode = node["resource-storage"];
			if (resourceStorageNode != null) {
				mResourceStorage = new ResourceStorage();
				mResourceStorage.deserialize(resourceStorageNode);
			}
			if (mProductionProgressIndicator != null) {
				mProductionProgressIndicator.setValue(Serialization.deserializeFloat(node["production-progress"]));
			}
			if (mPowerStorageIndicator != null) {
				mPowerStorageIndicator.setValue(Serialization.deserializeFloat(node["power-storage"]));
			}
			if (mLaserChargeIndicator != null) {
				mLaserChargeIndicator.setValue(Serialization.deserializeFloat(node["laser-charge"]));
			}
			if (mWaterStorageIndicator != null) {
				mWaterStorageIndicator.setValue(Serialization.deserializeFloat(node["water-storage"]));
			}
		}

		// Function:    onPlaced
		//
		// This is called when the module has been added to the construction list and may
		// have additional custom behaviors, depending upon <ModuleType>.
        public override void onPlaced()
		{
			base.onPlaced();
			if (getLocation() == Location.Interior) {
				createNavigationNodes();
			}
			// Modules without FlagNoFoundations get flattened foundations 1.5 radii wide; modules with it
			// only clear their footprint.
			if (!hasFlag(ModuleType.FlagNoFoundations)) {
				Singleton<TerrainGenerator>.getInstance().addFoundations(getPosition(), getRadius() * 2f, getRadius() * FlattenSize, getPosition().y);
			}
			else {
				Singleton<TerrainGenerator>.getInstance().clearArea(getPosition(), getRadius() * 2f);
			}
			// The placement-only helper lines and the action radius are removed once the module is
			// actually placed.
			if (mLinkableModuleLines != null) {
				UnityEngine.Object.Destroy(mLinkableModuleLines);
			}
			if (mActionRadius != null) {
				UnityEngine.Object.Destroy(mActionRadius);
			}
			setupLayers();
			List<GameObject> componentTransformLocations = GameObjectExtensions.findTaggedObjects(mModel, "AnchorPoint");
			if (componentTransformLocations.Count > 0) {
				// Anchor points are cached as world positions at placement time. Components later
				// snap to the nearest one.
				mComponentLocations = new SimpleTransform[componentTransformLocations.Count];
				int count = componentTransformLocations.Count;
				for (int i = 0; i < count; i++) {
					mComponentLocations[i] = new SimpleTransform(componentTransformLocations[i].transform.position, componentTransformLocations[i].transform.localRotation);
				}
			}
			updateGaugeEffect();
			updateTankEffect();
		}

        // Function:    update
		//
		// Updates the module's per-frame systems.
        public override void update(float timeStep, long frameIndex)
		{
			base.update(timeStep, frameIndex);
			this.updateMining(timeStep);
			this.updatePowerStorage(timeStep);
			this.updateWaterStorage(timeStep);
			this.updateBlinkingLights(timeStep);
			this.updateNacelle(timeStep);
			this.updatePanels(timeStep);
			this.updateScanAnimation(timeStep);
			this.updateTurnSound();
			this.updateLaser(timeStep);
			this.updateGridRecharge(timeStep);
		}

		// Function:    updateGridRecharge
		public void updateGridRecharge(float timeStep)
		{
			if (mGrid != null && mGatheredPower > 0f)
			{
				float powerCollection = mModuleType.getPowerCollection(mSizeIndex);
				// Releases gathered power at a quarter of the collection value per second, so a
				// full gather drains into the grid over 4 seconds. Each step is capped at what is
				// left, so the value never goes negative.
				float releasedPower = Mathf.Min(powerCollection * timeStep * 0.25f, mGatheredPower);
				// The glow stays at full brightness until less than 2/3 of a full gather remains,
				// then fades linearly to 0. For example, with collection 1000 and 400 gathered,
				// the glow is 0.6.
				float glow = Mathf.Clamp01(mGatheredPower * 1.5f / powerCollection);
				mGatheredPower -= releasedPower;
				mGrid.recharge(releasedPower);
				GameObjectExtensions.setColorPropertyRecursive(mObject.findTaggedObject("DomeStatic"), ShaderProperty.EmissionColor, glow * new Color(0.75f, 1f, 1f, 1f), -1);
			}
		}		

		// Function:    updateInterceptionIndicators
		public void updateInterceptionIndicators()
		{

			if (mModuleType.getRadioInterceptionChance(mSizeIndex) > 0f)
			{
				this.mRadioInterceptionChanceIndicator.setValue(Singleton<VisitorEventManager>.getInstance().getRadioInterceptionChance());
			}
			if (this.mDisasterInterceptionChanceIndicator != null)
			{
				this.mDisasterInterceptionChanceIndicator.setValue(Singleton<Colony>.getInstance().getDisasterInterceptionChance());
			}
		}	

		// Function:    tick
		//
		// Called once per second, updates the module's systems with their timer logic.
		public override void tick(float timeStep)
		{
			base.tick(timeStep);
			// Condition only decays after the module has been built for more than 2400 time units,
			// while it is enabled and nobody is interacting with it. A generator also only decays
			// while it is actually producing power, and a module that generates none always passes
			// that check.
			if (this.isBuilt() && this.mModuleType.getConditionDecayTime(this.mSizeIndex) > 0f && this.mTimeBuilt > 2400.0 && this.mEnabled && !this.anyInteractions() && (this.getMaxPowerGeneration() < 0 || this.mCurrentPowerGeneration > 0))
			{
				// Dividing the step by the decay time means a full condition bar drains over
				// getConditionDecayTime seconds.
				this.mConditionIndicator.decrease(timeStep / this.mModuleType.getConditionDecayTime(this.mSizeIndex));
			}
			if (this.hasFlag(ModuleType.FlagRemotelyOperated) && this.isBuilt())
			{
				if (this.mOperatorComponent == null && !this.mDescriptionItems.contains(DescriptionItem.Unoperated))
				{
					this.mDescriptionItems.add(DescriptionItem.Unoperated);
				}
				else if (this.mOperatorComponent != null && this.mDescriptionItems.contains(DescriptionItem.Unoperated))
				{
					this.mDescriptionItems.remove(DescriptionItem.Unoperated);
				}
			}
			updatePowerGeneration();
			updateWaterGeneration();
			updateGaugeEffect();
			updateTankEffect();
			updateOxygenDescription();
			updateAmbientSound();
			updateInterceptionIndicators();
			updateReleaseSound();
			if (mResourceStorage != null) {
				this.mResourceStorageIndicator.setValue(mResourceStorage.getSpaceRatio());
			}			
		}

		// Function:    getMaxPowerGeneration
		public override int getMaxPowerGeneration()
		{
			if (mModuleType != null)
			{
				Planet currentPlanet = PlanetManager.getCurrentPlanet();
				return mModuleType.getPowerGeneration(getSizeFactor(), currentPlanet.getLightAmount(), currentPlanet.getAtmosphereDensity());
			}
			return 0;
		}

		// Function:    getPowerCollection
		public override int getPowerCollection()
		{
			if (mModuleType != null)
			{
				return mModuleType.getPowerCollection(mSizeIndex);
			}
			return 0;
		}

		// Function:    getPowerGeneration
		public override int getPowerGeneration()
		{
			return mCurrentPowerGeneration;
		}

		// Function:    getMaxUsers
		public override int getMaxUsers()
		{
			return mModuleType.getMaxUsers();
		}	

		// Function:    isHighPriorityConstruction
		public override bool isHighPriorityConstruction()
		{
			return mState == BuildableState.Placed && mHighPriority;
		}

		// Function:    calculateCurrentPowerGeneration
        private int calculateCurrentPowerGeneration()
		{
			if (isBuilt() && isEnabled()) {
				int powerGeneration = getMaxPowerGeneration();
				if (powerGeneration > 0) {
					if (hasFlag(ModuleType.FlagNeedsWind)) {
						powerGeneration = Mathf.RoundToInt(Singleton<EnvironmentManager>.getInstance().getWindIndicator().getValue() * powerGeneration);
					}
					if (hasFlag(ModuleType.FlagNeedsLight)) {
						powerGeneration = Mathf.RoundToInt(Singleton<EnvironmentManager>.getInstance().getLightAmount() * powerGeneration);
					}
					// Heavy damage stops generation entirely and light damage halves it. Both
					// apply after the wind and light scaling and before the rounding to thousands.
					if (mConditionIndicator.isExtremelyLow())
					{
						powerGeneration = 0;
					}
					else if (mConditionIndicator.isLow())
					{
						powerGeneration /= 2;
					}
					// Rounds to the nearest thousand, with halves rounding up: 12499 gives 12000
					// and 12500 gives 13000. This only runs for positive output, so integer
					// division truncating toward zero does no harm here.
					powerGeneration = (powerGeneration + 500) / 1000 * 1000;
				} else {
					// Modules that generate no power of their own, or whose maximum is zero or
					// negative, add their components' generation to that value instead.
					powerGeneration += getComponentPowerGeneration();
				}
				return powerGeneration;
			}
			return 0;
		}

		// Function:    getAnimationSpeed
		public override float getAnimationSpeed()
		{
			if (mModuleType.hasFlag(ModuleType.FlagNeedsWind))
			{
				return base.getAnimationSpeed() * Singleton<EnvironmentManager>.getInstance().getWindIndicator().getValue();
			}
			return base.getAnimationSpeed();
		}

		// Function:    updatePowerGeneration
		public void updatePowerGeneration()
		{
			if (isBuilt()) {
				int powerGeneration = calculateCurrentPowerGeneration();
				if (powerGeneration != mCurrentPowerGeneration) {
					mCurrentPowerGeneration = powerGeneration;
					if (hasFlag(ModuleType.FlagAnimated)) {
						playDefaultAnimation(powerGeneration > 0f, WrapMode.Loop);
					}
					if (mGrid != null) {
						mGrid.requestCalculateBalance();
					}
					updatePowerDescription();
				}
			}
		}

		// Function:    updateWaterGeneration
		public void updateWaterGeneration()
		{
			int maxWaterGeneration = getMaxWaterGeneration();
			if (isBuilt() && isEnabled() && !isExtremelyDamaged()) {
				if (maxWaterGeneration > 0) {
					// Output varies over time between half and all of the maximum, because sin - 1
					// lies in [-2, 0]. With a maximum of 4000, the result stays between 2000 and
					// 4000. The wave advances 0.01 radians per unit of mTimeBuilt, so one full
					// cycle takes about 628 units.
					mCurrentWaterGeneration = maxWaterGeneration + (int)(maxWaterGeneration * 0.25f * (Math.Sin(mTimeBuilt * 0.00999999977648258) - 1.0));
				}
				else {
					mCurrentWaterGeneration = maxWaterGeneration;
				}
			} else {
				mCurrentWaterGeneration = 0;
			}
			if (mGrid != null) {
				mGrid.requestCalculateBalance();
			}
			updateWaterDescription();
		}

        // Function:    updatePowerStorage
        private void updatePowerStorage(float timeStep)
		{
			if (isBuilt() && mGrid != null) {
				float powerStorageCapacity = getPowerStorageCapacity();
				// Only the module the grid picks as collector integrates the balance. This keeps a
				// surplus or deficit from being counted once per storage module.
				if (powerStorageCapacity > 0 && mGrid.getCollector(GridResource.Power) == this) {
					float balance = mGrid.getBalance(GridResource.Power);
					if (balance > 0f) {
						if (mPowerStorageIndicator.increase(balance * timeStep)) {
							mGrid.calculateBalance();
						}
					} else {
						int overallPowerStorageCapacity = getOverallPowerStorageCapacity();
						// Percentages are taken before and after the drain, so each warning fires
						// only on the tick that crosses 20% or 10%. For example, going from 21% to
						// 19% posts the low warning exactly once.
						int percentBefore = 100 * getOverallPowerStorage() / overallPowerStorageCapacity;
						if (mPowerStorageIndicator.decrease(-balance * timeStep)) {
							mGrid.calculateBalance();
						}
						int percentAfter = 100 * getOverallPowerStorage() / overallPowerStorageCapacity;
						// The else-if means a single drop from above 20% to below 10% posts only
						// the low warning, not the critical one.
						if (percentBefore >= 20 && percentAfter < 20) {
							Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_low_power_storage"), ResourceList.StaticIcons.PowerStorage, 0));
						} else if (percentBefore >= 10 && percentAfter < 10) {
							Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_critical_power_storage"), ResourceList.StaticIcons.PowerStorage, Message.FlagWarning));
						}
					}
				}
			}
		}

        // Function:    updateWaterStorage
        private void updateWaterStorage(float timeStep)
		{
			if (isBuilt() && mGrid != null) {
				float waterStorageCapacity = getWaterStorageCapacity();
				if (waterStorageCapacity > 0 && mGrid != null && mGrid.getCollector(GridResource.Water) == this) {
					float balance = mGrid.getBalance(GridResource.Water);
					if (balance > 0f) {
						if (mWaterStorageIndicator.increase(balance * timeStep)) {
							mGrid.calculateBalance();
						}
					} else {
						int overallWaterStorageCapacity = getOverallWaterStorageCapacity();
						// Uses the same crossing logic as power storage: one message per threshold
						// crossed, computed from totals in thousands.
						int percentBefore = 100 * getOverallWaterStorage() / overallWaterStorageCapacity;
						if (mWaterStorageIndicator.decrease(-balance * timeStep)) {
							mGrid.calculateBalance();
						}
						int percentAfter = 100 * getOverallWaterStorage() / overallWaterStorageCapacity;
						if (percentBefore >= 20 && percentAfter < 20) {
							Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_low_water_storage"), ResourceList.StaticIcons.Water, 0));
						} else if (percentBefore >= 10 && percentAfter < 10) {
							Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_critical_water_storage"), ResourceList.StaticIcons.Water, Message.FlagWarning));
						}
					}
				}
			}
		}

		// Function:    updateBlinkingLights
		private void updateBlinkingLights(float timeStep)
		{
			if (hasFlag(ModuleType.FlagBlinkingLights) && isOperational()) {
				if (anyTargeters()) {
					if (mBlinkingLights == null) {
						mBlinkingLights = new BlinkingLight[4];
						// Four red lights at the edge, 0.25 above the floor, appear only while
						// someone targets the module and are removed afterwards.
						float dist = getRadius() - CrossLayoutCenterSpacing;
						float y = CrossLayoutCenterSpacing;
						mBlinkingLights[0] = new BlinkingLight(new Vector3(dist, y, 0f), Color.red, mObject);
						mBlinkingLights[1] = new BlinkingLight(new Vector3(-dist, y, 0f), Color.red, mObject);
						mBlinkingLights[2] = new BlinkingLight(new Vector3(0f, y, dist), Color.red, mObject);
						mBlinkingLights[3] = new BlinkingLight(new Vector3(0f, y, -dist), Color.red, mObject);
					}
					for (int i = 0; i < this.mBlinkingLights.Length; i++) {
						mBlinkingLights[i].update(timeStep);
					}
				} else if (mBlinkingLights != null) {
					for (int j = 0; j < this.mBlinkingLights.Length; j++) {
						this.mBlinkingLights[j].destroy();
					}
					this.mBlinkingLights = null;
				}
			}
		}

		// Function:    updateNacelle
		private void updateNacelle(float timeStep)
		{
			// The nacelle follows the wind only above 10% of the wind indicator's ratio.
			if (hasFlag(ModuleType.FlagNeedsWind) && mObjectMobile != null && isOperational() && !isExtremelyDamaged() && Singleton<EnvironmentManager>.getInstance().getWindIndicator().getRatio() > 0.1f) {
				rotateObject(mObjectMobile, Singleton<EnvironmentManager>.getInstance().getWindDirection(), timeStep);
			}
		}

		// Function:    updatePanels
		private void updatePanels(float timeStep)
		{
			if (hasFlag(ModuleType.FlagNeedsLight) && mObjectMobile != null && isOperational()) {
				EnvironmentManager environmentManager = Singleton<EnvironmentManager>.getInstance();
				if (environmentManager.isDay() && !isExtremelyDamaged()) {
					// Panels track the sun's horizontal direction, and only by day.
					Vector3 sunDirection = -environmentManager.getSunDirection();
					sunDirection.y = 0f;
					sunDirection.Normalize();
					rotateObject(mObjectMobile, sunDirection, timeStep);
				}
			}
		}

		// Function:    updateScanAnimation
		private void updateScanAnimation(float timeStep)
		{
			if (hasFlag(ModuleType.FlagScanAnimation) && mObjectMobile != null) {
				if (isOperational() && !isUnoperated()) {
					if (mAnimation == null || !mAnimation.isPlaying) {
						mObjectMobile.transform.Rotate(0f, 4f * timeStep, 0f);
					}
				}
				if (mObjectMobile.transform.childCount > 0) {
					GameObject mobileChild = mObjectMobile.transform.GetChild(0).gameObject;
					if (mobileChild.CompareTag("DomeMobile")) {
						float x = mobileChild.transform.localRotation.x;
						if (Mathf.Abs(x + 35f) > 1f) {
							mobileChild.transform.localRotation = Quaternion.Euler(-35f, 0f, 0f);
						}
					}
				}
			}
		}

		// Function:    updateAmbientSound
		public void updateAmbientSound()
		{
			if (mAmbientSound != null) {
				// The ambient loop plays only when in hearing range and operational. A generator
				// must also be producing power.
				if (CameraManager.getInstance().isSoundInRange(mAmbientSound, getPosition()) && isOperational() && (getMaxPowerGeneration() <= 0 || getPowerGeneration() > 0)) {
					if (mAmbientSoundId == -1) {
						mAmbientSoundId = Singleton<AudioPlayer>.getInstance().playLoop(mAmbientSound, this);
					}
				} else if (mAmbientSoundId != -1) {
					Singleton<AudioPlayer>.getInstance().fadeSound(mAmbientSoundId);
					mAmbientSoundId = -1;
				}
			}
		}
        
		// Function:    updateTurnSound
		public void updateTurnSound()
		{
			if (mRotating) {
				// The start sound plays once together with the loop; stopping the loop plays the
				// end sound.
				if (mTurnSoundId == -1) {
					SoundDefinition loopSound = SoundList.getInstance().getModuleSound(mModuleType, ModuleAction.TurnLoop);
					SoundDefinition startSound = SoundList.getInstance().getModuleSound(mModuleType, ModuleAction.TurnStart);
					Singleton<AudioPlayer>.getInstance().play(startSound, this);
					mTurnSoundId = Singleton<AudioPlayer>.getInstance().playLoop(loopSound, this);
				}
			} else if (mTurnSoundId != -1) {
				Singleton<AudioPlayer>.getInstance().stopSound(mTurnSoundId);
				SoundDefinition endSound = SoundList.getInstance().getModuleSound(mModuleType, ModuleAction.TurnEnd);
				Singleton<AudioPlayer>.getInstance().play(endSound, this);
				mTurnSoundId = -1;
			}
		}

		// Function:    updateReleaseSound
		public void updateReleaseSound()
		{
			if (mGrid != null) {
				// The release loop plays while this module is the collector and drains a negative
				// balance.
				if ((mGrid.getCollector(GridResource.Power) == this && mGrid.getBalance(GridResource.Power) < 0f) || (mGrid.getCollector(GridResource.Water) == this && mGrid.getBalance(GridResource.Water) < 0f)) {
					if (mReleaseSoundId == -1) {
						SoundDefinition releaseSound = SoundList.getInstance().getModuleSound(mModuleType, ModuleAction.Release);
						mReleaseSoundId = Singleton<AudioPlayer>.getInstance().playLoop(releaseSound, this);
					}
				} else if (this.mReleaseSoundId != -1) {
					Singleton<AudioPlayer>.getInstance().stopSound(mReleaseSoundId);
					mReleaseSoundId = -1;
				}
			}
		}

        // Function:    updateLaser
        public void updateLaser(float timeStep)
        {
			if (hasFlag(ModuleType.FlagAntiMeteorLaser) && isBuilt()) {
				GameObject barrel = this.mObjectMobile.transform.GetChild(0).gameObject;
				if (mTargetMeteor == null) {
					if (mLaserLine != null) {
						UnityEngine.Object.Destroy(mLaserLine);
						Singleton<AudioPlayer>.getInstance().stopSound(mLaserSoundId);
						mLaserSoundId = -1;
						mLaserLine = null;
					}
					if (!mLaserChargeIndicator.isMaxedOut())
					{
						// Recharges 1/120 of the full charge per second, so an empty laser refills
						// in 120 seconds.
						mLaserChargeIndicator.increase(timeStep / 120f);
						Vector3 eulerAngles = barrel.transform.rotation.eulerAngles;
						if (eulerAngles.y > -45f) {
							eulerAngles.y -= timeStep * 0.1f;
							barrel.transform.rotation = Quaternion.Euler(eulerAngles);
						}
						Vector3 forward = barrel.transform.forward;
						Vector3 horizontalForward = new Vector3(forward.x, 0f, forward.z).normalized;
						Vector3 idleDirection = (horizontalForward + Vector3.up).normalized;
						// 0.996194661 is cos 5°. The idle barrel is turned toward 45° up from
						// horizontal only while it is more than 5° away, which stops it jittering
						// once it is close.
						if (Vector3.Dot(forward, idleDirection) < 0.996194661f) {
							barrel.transform.forward = Vector3.RotateTowards(forward, idleDirection, 0.03f, 2f);
						}
					}
				} else {
					Vector3 meteorDirection = (mTargetMeteor.transform.position - barrel.transform.position).normalized;
					Vector3 flatMeteorDirection = new Vector3(meteorDirection.x, 0f, meteorDirection.z).normalized;
					mObjectMobile.transform.forward = Vector3.RotateTowards(mObjectMobile.transform.forward, flatMeteorDirection, 0.3f, 2f);
					barrel.transform.forward = Vector3.RotateTowards(barrel.transform.forward, meteorDirection, 0.3f, 2f);
					GameObject anchorPoint = mModel.findTaggedObject("AnchorPoint");
					// 0.9998476 is cos 1°. The beam and its sound start only once the barrel
					// points within 1° of the meteor, and they start only once per target because
					// mLaserLine must still be null.
					if (Vector3.Dot(barrel.transform.forward, meteorDirection) > 0.9998476f && mLaserLine == null) {
						Vector3 beamStart = anchorPoint.transform.position;
						Vector3 beamEnd = mTargetMeteor.transform.position;
						Material material = ResourceList.getInstance().Materials.Laser;
						mLaserLine = Util.createLine(beamStart, beamEnd, mModel, 2.5f, material).GetComponent<LineRenderer>();
						mLaserSoundId = playSoundLoop(SoundList.getInstance().Laser);
					} else if (mLaserLine != null) {
						Vector3 beamStart = anchorPoint.transform.position;
						Vector3 beamEnd = mTargetMeteor.transform.position;
						mLaserLine.SetPosition(0, beamStart);
						// The line renderer is given five points spaced evenly at quarters from
						// the anchor to the meteor.
						mLaserLine.SetPosition(1, Vector3.Lerp(beamStart, beamEnd, 0.25f));
						mLaserLine.SetPosition(2, Vector3.Lerp(beamStart, beamEnd, 0.5f));
						mLaserLine.SetPosition(3, Vector3.Lerp(beamStart, beamEnd, 0.75f));
						mLaserLine.SetPosition(4, beamEnd);
					}
					mTargetMeteor.GetComponent<MeteorBehaviour>().laserHit(this, timeStep);
					// Firing drains 1/4 of the charge per second, so a full laser fires for at
					// most 4 seconds. The target is dropped when the charge runs out, and the next
					// frame then removes the beam.
					if (mLaserChargeIndicator.decrease(timeStep / 4f)) {
						setTargetMeteor(null);
					}
				}
			}
		}

		// Function:    rotateObject
		private void rotateObject(GameObject gameObject, Vector3 targetDirection, float timeStep)
		{
			// Rotation uses hysteresis. Turning starts when the target is more than about 36° away
			// (dot below 0.81) and continues until it is within about 5° (dot below 0.996). This
			// keeps the turn sound from flickering on and off for small changes.
			float alignment = Vector3.Dot(targetDirection, gameObject.transform.forward);
			if (mRotating) {
				// Turns at most 0.1 radians per second, so a 90° correction takes roughly 16
				// seconds.
				gameObject.transform.forward = Vector3.RotateTowards(gameObject.transform.forward, targetDirection, timeStep * 0.1f, 0.1f);
				mRotating = (alignment < 0.996f);
			} else {
				mRotating = (alignment < 0.81f);
			}
		}

		// Function:    getName
		public override string getName()
		{
			if (mModuleType != null)
			{
				return mModuleType.getName();
			}
			return string.Empty;
		}

		// Function:    getSubtitle
		public override string getSubtitle()
		{
			if (mModuleType.getMinSize() == mModuleType.getMaxSize())
			{
				return string.Empty;
			}
			return StringList.get("size_" + mSizeIndex);
		}

		// Function:    getIcon
		public override Texture2D getIcon()
		{
			return mModuleType.getIcon();
		}

		// Function:    getModuleType
		public ModuleType getModuleType()
		{
			return mModuleType;
		}

		// Function:    isEditable
		public override bool isEditable()
		{
			return mModuleType != null && mModuleType.getComponentTypes(mSizeIndex) != null;
		}

		// Function:    getWaterGeneration
		public override int getWaterGeneration()
		{
			return mCurrentWaterGeneration;
		}

		// Function:    getMaxWaterGeneration
		public override int getMaxWaterGeneration()
		{
			return mModuleType.getWaterGeneration(getSizeFactor()) + getComponentWaterGeneration();
		}

		// Function:    getOxygenGeneration
		public override int getOxygenGeneration()
		{
			int oxygenGeneration = 0;
			if (mPower) {
				if (mHasWater && mModuleType != null && isBuilt()) {
					oxygenGeneration += mModuleType.getOxygenGeneration(getSizeFactor());
				}
				int count = mComponents.Count;
				for (int i = 0; i < count; i++) {
					ConstructionComponent constructionComponent = mComponents[i];
					oxygenGeneration += constructionComponent.getOxygenGeneration();
				}
			}
			return oxygenGeneration;
		}

		// Function:    findClosestNavigationNode
		//
		// Finds the NavigationNode in the module's mNavigationNodes array closest to
		// the indicated position. If there happens to be an exclusion node that you
		// wish to exclude, specify it in the parameter excludedNode.
		//
		// Parameters:
		//     position  - The position near we want to find the closest node
		//     excludedNode - The nav node that should be excluded from the search, default to null.
		//
		// Returns:
		//     The NavigationNode closest to <position>.
		public NavigationNode findClosestNavigationNode(Vector3 position, NavigationNode excludedNode = null)
		{
			float closestSqrDistance = float.MaxValue;
			NavigationNode result = null;
			if (mNavigationNodes != null)
			{
				for (int i = 0; i < mNavigationNodes.Count; i++)
				{
					NavigationNode navigationNode = mNavigationNodes[i];
					if (navigationNode != excludedNode)
					{
						float sqrMagnitude = (navigationNode.getPosition() - position).sqrMagnitude;
						if (sqrMagnitude < closestSqrDistance)
						{
							closestSqrDistance = sqrMagnitude;
							result = navigationNode;
						}
					}
				}
			}
			return result;
		}

		// Function:    getSizeIndex
		public int getSizeIndex()
		{
			return mSizeIndex;
		}

		// Function:    getVolume
		public override float getVolume()
		{
			if (getLocation() != Location.Interior)
			{
				return 0f;
			}
			return getInteriorVolume(getRadius());
		}

		// Function:    getInteriorVolume
		public static float getInteriorVolume(float radius)
		{
			// For example, radius 5 gives 2.09230113 × 125 ≈ 261.5.
			return 2.09230113f * radius * radius * radius;
		}

		// Function:    getHeight
		public override float getHeight()
		{
			return mHeight;
		}

		// Function:    addCircleNodes
		//
		// Adds a closed ring of linked interior navigation nodes around the module's center.
		//
		// Parameters:
		//     radius   - The distance of the ring from the center.
		//     count    - The number of nodes in the ring.
		private void addCircleNodes(float radius, int count)
		{
			Vector3 center = getPosition() + Vector3.up * FloorHeight;
			NavigationGraph interior = NavigationGraph.getInterior();
			// Converts the yaw from degrees to radians, so the ring turns with the module's random
			// rotation.
			float startAngle = mObject.transform.localRotation.eulerAngles.y * Mathf.Deg2Rad;
			List<NavigationNode> ringNodes = new List<NavigationNode>();
			for (int i = 0; i < count; i++) {
				float angle = startAngle + 6.28318548f * i / count;
				float x = Mathf.Sin(angle) * radius;
				float z = Mathf.Cos(angle) * radius;
				ringNodes.Add(interior.addNode(center + new Vector3(x, 0f, z)));
				if (i > 0) {
					NavigationNode.link(ringNodes[i], ringNodes[i - 1]);
				}
			}
			// Links the last node back to the first to close the ring. The code assumes count is
			// at least 1.
			NavigationNode.link(ringNodes[0], ringNodes[count - 1]);
			mNavigationNodes.AddRange(ringNodes);
		}

		// Function:    createNavigationNodes
		//
		// Creates the interior navigation nodes for the module depending on its layout type.
		// The nodes start disabled and are enabled once the module is built.
		private void createNavigationNodes()
		{
			mNavigationNodes = new List<NavigationNode>();
			ModuleType.LayoutType layoutType = mModuleType.getLayoutType();
			Vector3 center = getPosition() + Vector3.up * FloorHeight;
			NavigationGraph interior = NavigationGraph.getInterior();
			// Larger modules get denser rings: size index 0 gives 16 nodes and size index 4 gives
			// 32.
			int ringCount = 16 + mSizeIndex * 4;
			if (layoutType == ModuleType.LayoutType.Circular || layoutType == ModuleType.LayoutType.Cross) {
				addCircleNodes(getRadius() - 0.85f, ringCount);
			}
			if (layoutType == ModuleType.LayoutType.Normal || layoutType == ModuleType.LayoutType.Cross) {
				mNavigationNodes.Add(interior.addNode(center));
			}
			if (layoutType == ModuleType.LayoutType.Cross) {
				// This relies on the ring nodes being added first (indices 0 to ringCount-1) and
				// the centre node last.
				NavigationNode centerNode = mNavigationNodes[mNavigationNodes.Count - 1];
				NavigationNode ringNode0 = mNavigationNodes[0];
				// Indices 0, ringCount/4, ringCount/2 and 3·ringCount/4 are the four quarter
				// points. With 24 nodes, these are 0, 6, 12 and 18, forming the arms of the cross.
				NavigationNode ringNode1 = mNavigationNodes[ringCount / 4];
				NavigationNode ringNode2 = mNavigationNodes[ringCount / 2];
				NavigationNode ringNode3 = mNavigationNodes[3 * ringCount / 4];
				// Midpoints split each spoke, so a spoke runs ring to mid to centre rather than
				// straight across.
				NavigationNode midNode0 = interior.addNode((ringNode0.getPosition() + centerNode.getPosition()) * 0.5f);
				NavigationNode midNode1 = interior.addNode((ringNode1.getPosition() + centerNode.getPosition()) * 0.5f);
				NavigationNode midNode2 = interior.addNode((ringNode2.getPosition() + centerNode.getPosition()) * 0.5f);
				NavigationNode midNode3 = interior.addNode((ringNode3.getPosition() + centerNode.getPosition()) * 0.5f);
				mNavigationNodes.Add(midNode0);
				mNavigationNodes.Add(midNode1);
				mNavigationNodes.Add(midNode2);
				mNavigationNodes.Add(midNode3);
				NavigationNode.link(ringNode0, midNode0);
				NavigationNode.link(midNode0, centerNode);
				NavigationNode.link(centerNode, midNode2);
				NavigationNode.link(midNode2, ringNode2);
				NavigationNode.link(ringNode1, midNode1);
				NavigationNode.link(midNode1, centerNode);
				NavigationNode.link(centerNode, midNode3);
				NavigationNode.link(midNode3, ringNode3);
			}
			// Nodes stay disabled until onBuilt enables them, so characters never path through a
			// module that is not yet built.
			for (int i = 0; i < mNavigationNodes.Count; i++) {
				NavigationNode navigationNode = mNavigationNodes[i];
				navigationNode.setEnabled(false);
				navigationNode.setTag(this);
			}
		}

		// Function:    createMineNavigationNodes
		//
		// Creates the exterior navigation nodes leading from the surrounding graph into the mine.
		private void createMineNavigationNodes()
		{
			// The entrance node sits 1.4 radii in front of the mine and joins the exterior graph
			// at the nearest node to a point 1.9 radii out.
			Vector3 entrancePosition = getPosition() + getTransform().forward * getRadius() * 1.4f;
			Vector3 outsidePosition = getPosition() + getTransform().forward * getRadius() * 1.9f;
			NavigationGraph exterior = NavigationGraph.getExterior();
			NavigationNode outsideNode = exterior.findNearestNode(outsidePosition);
			NavigationNode centerNode = exterior.addNode(getPosition());
			NavigationNode entranceNode = exterior.addNode(entrancePosition);
			NavigationNode.link(entranceNode, centerNode);
			NavigationNode.link(entranceNode, outsideNode);
			mNavigationNodes = new List<NavigationNode>();
			mNavigationNodes.Add(centerNode);
			mNavigationNodes.Add(entranceNode);
		}

		// Function:    getNavRadius
		//
		// Returns the radius the module blocks on the exterior navigation graph.
		public float getNavRadius()
		{
			float radius = 0f;
			if (getLocation() == Location.Interior) {
				// Interior modules block 1.5 units beyond their radius, plus one more unit when
				// the model has a DomeProp. Exterior modules use the type's own value, and never
				// less than 0.
				radius = getRadius() + 1.5f;
				if (GameObjectExtensions.findTaggedObject(mModel, "DomeProp") != null) {
					radius++;
				}
				return radius;
			}
			return Mathf.Max(radius, mModuleType.getExteriorNavRadius());
		}

		// Function:    getRandomWalkablePosition
		public override Vector3 getRandomWalkablePosition()
		{
			if (mNavigationNodes != null) {
				if (mNavigationNodes.Count > 1) {
					NavigationNode navigationNode = mNavigationNodes[UnityEngine.Random.Range(0, mNavigationNodes.Count)];
					Vector3 position = navigationNode.getPosition();
					if (navigationNode.getLinkCount() > 0) {
						position = Vector3.Lerp(position, navigationNode.getLinks()[0].getPosition(), UnityEngine.Random.Range(0f, 1f));
					}
					return position;
				}
				return mNavigationNodes[0].getPosition() + MathUtil.randFlatVector(1f);
			}
			return getFloorPosition();
		}

		// Function:    getIdlePosition
		//
		// Finds a position inside the module where a character can stand idle.
		//
		// Returns:
		//     True if a position was found, false if not.
		public override bool getIdlePosition(out Vector3 position)
		{
			Vector3 floorPosition = getFloorPosition();
			position = floorPosition;
			if (hasFlag(ModuleType.FlagWalkable)) {
				if (mModuleType.getLayoutType() == ModuleType.LayoutType.Circular) {
					NavigationNode navigationNode = mNavigationNodes[UnityEngine.Random.Range(0, mNavigationNodes.Count)];
					Vector3 nodePosition = navigationNode.getPosition();
					if (navigationNode.getLinkCount() > 0) {
						nodePosition = Vector3.Lerp(position, navigationNode.getLinks()[0].getPosition(), UnityEngine.Random.Range(0f, 1f));
					}
					position = nodePosition + (floorPosition - nodePosition).normalized * 0.5f;
					return true;
				}
				if (mModuleType.getLayoutType() == ModuleType.LayoutType.Cross) {
					List<Vector3> candidates = new List<Vector3>();
					// The loop tests the four points 1.5 units diagonally around the centre and
					// adds a random offset of up to 0.5 to each free one.
					for (float x = -1.5f; x <= 1.5f; x += 3f) {
						for (float z = -1.5f; z <= 1.5f; z += 3f) {
							Vector3 candidate = floorPosition + getTransform().right * x + getTransform().forward * z;
							if (isIdleFree(candidate)) {
								candidates.Add(candidate + MathUtil.randFlatVector(0.5f));
							}
						}
					}
					if (candidates.Count > 0) {
						position = candidates[UnityEngine.Random.Range(0, candidates.Count)];
						return true;
					}
				}
			}
			return false;
		}

		// Function:    isIdleFree
		private bool isIdleFree(Vector3 position)
		{
			for (int i = 0; i < mComponents.Count; i++) {
				// Idle spots keep 0.5 clear of every component.
				float radius = mComponents[i].getRadius() + 0.5f;
				if ((mComponents[i].getPosition() - position).sqrMagnitude < radius * radius) {
					return false;
				}
			}
			return true;
		}

		// Function:    isHittingComponent
		//
		// Returns false if the position lies inside any component, true otherwise.
		private bool isHittingComponent(Vector3 position)
		{
			for (int i = 0; i < mComponents.Count; i++) {
				float radius = mComponents[i].getRadius();
				if ((mComponents[i].getPosition() - position).sqrMagnitude < radius * radius) {
					return false;
				}
			}
			return true;
		}

		// Function:    onBuilt()
		public override void onBuilt()
		{
			base.onBuilt();
			// Blocks the module's area on the exterior graph. destroy removes the same radius, so
			// getNavRadius must return the same value both times.
			NavigationGraph.getExterior().addBlocker(getPosition(), getNavRadius());
			if (hasFlag(ModuleType.FlagMine))
			{
				createMineNavigationNodes();
			}
			if (mNavigationNodes != null)
			{
				for (int i = 0; i < mNavigationNodes.Count; i++)
				{
					mNavigationNodes[i].setEnabled(true);
				}
			}
			updatePowerGeneration();
			updateWaterGeneration();
			initIndicators();
			initPowerDescription(getMaxPowerGeneration(), getPowerCollection());
			initWaterDescription(getMaxWaterGeneration());
			// Storage is created only when none was loaded, so a restored save keeps its stored
			// resources.
			if (hasFlag(ModuleType.FlagStorage) && mResourceStorage == null) {
				mResourceStorage = new ResourceStorage(getFloorPosition(), getRadius());
				this.mResourceStorageIndicator.setValue(0f);
			}
			int prestige = mModuleType.getPrestige();
			if (prestige > 0)
			{
				mDescriptionItems.add(new DescriptionItem(mModuleType.getPrestige().ToString(), ResourceList.StaticIcons.Prestige, StringList.get("prestige") + ": " + prestige));
			}
			if (mModuleType.hasFlag(ModuleType.FlagDeadEnd))
			{
				mDescriptionItems.add(new DescriptionItem(string.Empty, ResourceList.StaticIcons.DeadEnd, StringList.get("tooltip_dead_end")));
			}
			int builtCount;
			// Keeps a per-type count of built modules. destroy decrements it and removes the key
			// at zero, which isModuleTypeBuilt relies on.
			if (Construction.mModuleTypes.TryGetValue(mModuleType, out builtCount)) {
				Construction.mModuleTypes[mModuleType] = builtCount + 1;
			} else {
				Construction.mModuleTypes.Add(mModuleType, 1);
			}
			updateGaugeEffect();
			updateAmbientSound();
            if (getLocation() == Location.Interior)
            {
                Resource.setResourcesLocation(getPosition(), getRadius(), Location.Interior);
            }
        }

		// Function:    createIndicators
		private void createIndicators()
		{
			if (hasFlag(ModuleType.FlagMine)) {
				ResourceType oreInstance = ResourceTypeList.OreInstance;
				mProductionProgressIndicator = new Indicator(StringList.get("production_progress", oreInstance.getName()), oreInstance.getIcon(), IndicatorType.Progress, 0f, 1f);
			}
			if (hasFlag(ModuleType.FlagStorage)) {
				Texture2D icon = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeStorage>().getIcon();
				mResourceStorageIndicator = new Indicator(StringList.get("storage"), icon, IndicatorType.Progress, 0f, 1f);
			}
			if (mModuleType.getPowerStorageCapacity(1f) > 0) {
				mPowerStorageIndicator = new Indicator(StringList.get("power_storage"), ResourceList.StaticIcons.PowerStorage, IndicatorType.Storage, 0f, 1f);
			}
			if (mModuleType.getWaterStorageCapacity(1f) > 0) {
				mWaterStorageIndicator = new Indicator(StringList.get("water_storage"), ResourceList.StaticIcons.Water, IndicatorType.Storage, 0f, 1f);
			}
			if (hasFlag(ModuleType.FlagAntiMeteorLaser)) {
				Texture2D icon = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeAntiMeteorLaser>().getIcon();
				mLaserChargeIndicator = new Indicator(StringList.get("laser_charge"), icon, IndicatorType.Normal, 0f, 1f);
			}
			if (mModuleType.getRadioInterceptionChance(mSizeIndex) > 0f) {
				Texture2D icon = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeRadioAntenna>().getIcon();
				mRadioInterceptionChanceIndicator = new Indicator(StringList.get("radio_interception_chance"), icon, IndicatorType.InterceptionChance, 0f, 1f);
			}
			if (mModuleType.getDisasterInterceptionChance(mSizeIndex) > 0f) {
				Texture2D icon = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon();
				mDisasterInterceptionChanceIndicator = new Indicator(StringList.get("disaster_interception_chance"), icon, IndicatorType.InterceptionChance, 0f, 1f);
			}
			if (hasFlag(ModuleType.FlagAntiMeteorLaser)) {
				Texture2D icon = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeTelescope>().getIcon();
				mDisasterInterceptionChanceIndicator = new Indicator(StringList.get("laser_chance"), icon, IndicatorType.InterceptionChance, 0f, 1f);
			}
		}

		// Function:    initIndicators
		private void initIndicators()
		{
			if (mPowerStorageIndicator != null) {
				mPowerStorageIndicator.setMax(mModuleType.getPowerStorageCapacity(getSizeFactor()));
				mIndicators.Add(mPowerStorageIndicator);
			}
			if (mWaterStorageIndicator != null) {
				mWaterStorageIndicator.setMax(mModuleType.getWaterStorageCapacity(getSizeFactor()));
				mIndicators.Add(mWaterStorageIndicator);
			}
			if (mRadioInterceptionChanceIndicator != null) {
				mIndicators.Add(mRadioInterceptionChanceIndicator);
			}
			if (mDisasterInterceptionChanceIndicator != null) {
				mIndicators.Add(mDisasterInterceptionChanceIndicator);
			}
			if (mLaserChargeIndicator != null) {
				mIndicators.Add(mLaserChargeIndicator);
			}
			if (mProductionProgressIndicator != null) {
				mIndicators.Add(mProductionProgressIndicator);
			}
			if (mResourceStorageIndicator != null) {
				mIndicators.Add(mResourceStorageIndicator);
			}
		}

		// Function:    calculateHeight
		private void calculateHeight()
		{
			if (hasFlag(ModuleType.FlagDome)) {
				// Modules with FlagDome use radius + 1 as their height; all others measure the top
				// of their renderers' bounds.
				mHeight = getRadius() + 1f;
			} else {
				Renderer[] renderers = mModel.GetComponentsInChildren<Renderer>();
				mHeight = 0f;
				for (int i = 0; i < renderers.Length; i++) {
					this.mHeight = Mathf.Max(this.mHeight, renderers[i].bounds.center.y + renderers[i].bounds.extents.y);
				}
			}
		}

		// Function:    destroy
        //
        // Destroys the module together with its connections.
        public override void destroy()
        {
            if (isBuilt() && getLocation() == Location.Interior)
            {
                // Resources within one unit beyond the radius are marked exterior again once the
                // dome is gone.
                Resource.setResourcesLocation(getPosition(), getRadius() + 1f, Location.Exterior);
            }
            // Iterates over a copy so that destroying a link can change mLinks without breaking
            // the loop.
            List<Construction> links = new List<Construction>(mLinks);
            foreach (Construction link in links)
            {
                link.destroy();
            }
            if (isBuilt())
            {
                NavigationGraph.getExterior().removeBlocker(getPosition(), getNavRadius());
            }
            base.destroy();
            if (mNavigationNodes != null)
            {
                foreach (NavigationNode navigationNode in mNavigationNodes)
                {
                    NavigationGraph.getInstance(getLocation()).removeMode(navigationNode);
                }
            }
            if (mResourceStorage != null)
            {
                mResourceStorage.destroy();
            }
            if (isBuilt())
            {
                int builtCount = Construction.mModuleTypes[mModuleType];
                if (builtCount > 1)
                {
                    Construction.mModuleTypes[mModuleType] = builtCount - 1;
                }
                else
                {
                    Construction.mModuleTypes.Remove(mModuleType);
                }
            }
            Module.Category category = getCategory();
            if (category != Module.Category.Count)
            {
                mModuleCategories[(int)category].Remove(this);
            }
            Module.mModules.Remove(this);
            // Without a built control center, any active alert is cancelled.
            if (Singleton<SecurityManager>.getInstance().getAlertState() != AlertState.NoAlert && !Construction.mModuleTypes.ContainsKey(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeControlCenter>()))
            {
                Singleton<SecurityManager>.getInstance().setAlertState(AlertState.NoAlert);
            }
            stopSound(ref this.mAmbientSoundId);
            stopSound(ref this.mTurnSoundId);
            stopSound(ref this.mReleaseSoundId);
        }

        // Function:    end
        // inherited
        //
        // Releases the operator and surveyor links, the laser sound and the generated meshes and textures.
        public override void end()
		{
			base.end();
			if (mOperatorComponent != null)
			{
				mOperatorComponent.clearRemoteModule();
			}
			if (mSurveyorComponent != null)
			{
				mSurveyorComponent.removeSurveyedModule(this);
			}
			if (mLaserSoundId != -1)
			{
				Singleton<AudioPlayer>.getInstance().stopSound(mLaserSoundId);
				mLaserSoundId = -1;
			}
			this.mMeshes.destroyAll();
			this.mTextures.destroyAll();
		}

		// Function:    changeSize
        //
        // Changes the model used for the module based upon the given size index.
        //
        // Parameters:
        //     sizeIndex    - The index of the size to change the model to.
        public void changeSize(int sizeIndex)
		{
			if (mSizeIndex != sizeIndex) {
				this.mSizeIndex = sizeIndex;
				createModels(mModuleType);
				if (mActionRadius != null)
				{
					UnityEngine.Object.Destroy(mActionRadius);
					mActionRadius = null;
				}
			}
		}

		// Function:    createModels
		private void createModels(ModuleType moduleType)
		{
			// Old edited meshes are freed before a new model is built.
			mMeshes.destroyAll();
			GameObject model = moduleType.createModel(mSizeIndex);
			if (model != null)
			{
				if (mModel != null)
				{
					UnityEngine.Object.Destroy(mModel);
				}
				mModel = model;
				mModel.transform.SetParent(mObject.transform, false);
				mModel.layer = Constants.LayerConstructions;
				mModel.disablePhysics();
			}
			mAnimation = mModel.GetComponent<Animation>();
			if (mAnimation != null) {
				mAnimationNames = new string[mAnimation.GetClipCount()];
				int clipIndex = 0;
				foreach (AnimationState animationState in mAnimation) {
					mAnimationNames[clipIndex] = animationState.name;
					clipIndex++;
				}
			}
			mObjectFloor = mModel.findTaggedObject("DomeFloor");
			if (mObjectFloor != null && mObjectFloor.GetComponent<Renderer>() != null) {
				mObjectFloor.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
			mObjectBase = mModel.findTaggedObject("DomeBase");
			mObjectOpaque = mModel.findTaggedObject("DomeOpaque");
			mObjectTranslucent = mModel.findTaggedObject("DomeTranslucent");
			if (mObjectTranslucent == null) {
				mObjectTranslucent = mModel.findTaggedObject("DomeStaticTranslucent");
			}
			mObjectMobile = mModel.findTaggedObject("DomeMobile");
			// Props go on LayerProps, matching setupLayers.
			if (model != null) {
				foreach (Transform transform in model.transform) {
					GameObject child = transform.gameObject;
					if (child.CompareTag("DomeProp")) {
						child.layer = Constants.LayerProps;
					}
				}
			}
			GameObject videoScreen = mModel.findTaggedObject("VideoScreen");
			if (videoScreen != null) {
				// Screens are textured later in checkPendingVideoScreens. Until then, they show
				// black.
				mPendingVideoScreens.Add(new VideoScreenData(this, videoScreen));
				Renderer screenRenderer = videoScreen.GetComponent<Renderer>();
				MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
				materialPropertyBlock.SetTexture(ShaderProperty.ScrollTex, Texture2D.blackTexture);
				screenRenderer.SetPropertyBlock(materialPropertyBlock);
			}
			updateTint();
			updateGaugeEffect();
			updateTankEffect();
			calculateHeight();
			mModuleCamera = mModel.findNamedObject("ModuleCamera");
			mObjectSignAnchor = new GameObject();
            mObjectSignAnchor.transform.SetParent(mObject.transform, false);
			// The sign sits at the top of the model, so the height must be calculated first.
			mObjectSignAnchor.transform.localPosition = new Vector3(0f, this.mHeight, 0f);
			mObjectSignAnchor.name = "Sign Anchor";
		}

		// Function:    ToString
		public override string ToString()
		{
			return mObject.name + " " + getPosition();
		}
        
		// Function:    getSizeFactor
		public float getSizeFactor()
		{
			// Scales type values by module size. The factor is half of one more than the base cost
			// at this size index; a base cost of 3 gives a factor of 2.
			return (ModuleType.BaseCosts[mSizeIndex] + 1) * 0.5f;
		}

		// Function:    getPowerStorageCapacity
		public override int getPowerStorageCapacity()
		{
			if (mModuleType != null)
			{
				return mModuleType.getPowerStorageCapacity(getSizeFactor());
			}
			return 0;
		}

		// Function:			getWaterStorageCapacity
		public override int getWaterStorageCapacity()
		{
			if (mModuleType != null)
			{
				return mModuleType.getWaterStorageCapacity(getSizeFactor());
			}
			return 0;
		}

        // Function:    getStoredPower
        public override int getStoredPower()
		{
			if (mPowerStorageIndicator != null && mPowerStorageIndicator.isValidValue())
			{
				return Mathf.RoundToInt(mPowerStorageIndicator.getValue());
			}
			return 0;
		}

        // Function:    getStoredWater
        public override int getStoredWater()
		{
			if (mWaterStorageIndicator != null && mWaterStorageIndicator.isValidValue())
			{
				return Mathf.RoundToInt(mWaterStorageIndicator.getValue());
			}
			return 0;
		}
        
		// Function:    storePower
		public override void storePower(float amount)
		{
			this.mPowerStorageIndicator.increase(amount);
		}

		// Function:    getResourceStorage
		public float getResourceStorage()
		{
			if (mResourceStorageIndicator != null && mResourceStorageIndicator.isValidValue())
			{
				return mResourceStorageIndicator.getValue();
			}
			return 0f;
		}

		// Function:    hasFlag
		public override bool hasFlag(int flag)
		{
			return mModuleType.hasFlag(flag);
		}

		// Function:    getConnection
		public Connection getConnection(int i)
		{
			return (Connection)mLinks[i];
		}

		// Function:    getLinkedModule
		public Module getLinkedModule(int i)
		{
			Connection connection = (Connection)mLinks[i];
			if (connection.getModule1() == this)
			{
				return connection.getModule2();
			}
			return connection.getModule1();
		}

		// Function:   	refreshProps
        //
        // For each connection, disables the "DomeProp" objects that collide with the
        // connection's opening in the <Module's> wall.
		public void refreshProps()
		{
			if (mModel != null)
			{
				foreach (Connection connection in this.mLinks)
				{
					Vector3 direction = (connection.getPosition() - getPosition()).normalized;
					disableProps(getPosition() + direction * getRadius(), connection.getRadius());
				}
			}
		}

		// Function:    disableProps
        //
        // Goes through the mModel children to find all the "DomeProp" objects and 
        // if it is colliding with the given sphere, disables it.
        //
        // Parameters:
        //      position    - The position to check for disabling game objects at.
        //      radius      - The radius of the collision that should cause disabling.
		private void disableProps(Vector3 position, float radius)
		{
			foreach (Transform transform in this.mModel.transform)
			{
				GameObject child = transform.gameObject;
				if (child.CompareTag("DomeProp") && this.isColliding(position, radius, child))
				{
					child.SetActive(false);
				}
			}
		}

		// Function:    isColliding
		private bool isColliding(Vector3 position, float radius, GameObject gameObject)
		{
			Vector3 extents = gameObject.GetComponent<Renderer>().bounds.extents;
			float propRadius = Mathf.Max(extents.x, extents.z);
			// Props are treated as circles covering their larger horizontal extent.
			float combinedRadius = propRadius + radius;
			return (position - gameObject.GetComponent<Renderer>().bounds.center).sqrMagnitude < combinedRadius * combinedRadius;
		}

		// Function:    updateMining
		// Updates the production progress indicator of a mining module while it is being worked.
		// When the progress completes, it finds a valid position next to the mine and creates
		// new ore there.
		private void updateMining(float timeStep)
		{
			if (this.hasFlag(ModuleType.FlagMine) && this.hasInteraction<InteractionWork>() && this.isBuilt())
			{
				this.mProductionProgressIndicator.setIcon(ResourceTypeList.OreInstance.getIcon());
				if (!this.mProductionProgressIndicator.isValidValue())
				{
					this.mProductionProgressIndicator.setValue(0f);
				}
				Character character = this.mInteractions[0].getCharacter();

				// One worker mines at rate 1, two at 1.5 and three at 2. With a work speed of 1,
				// one ore takes 150 seconds.
				float miningRate = 0.5f + this.getInteractionCount() * 0.5f;
				if (this.mProductionProgressIndicator.increase(timeStep * character.getWorkSpeed() * miningRate / 150f))
				{
					// Progress resets even when no drop spot is found, so that ore is lost.
					this.mProductionProgressIndicator.setValue(0f);
					Vector3 position;
					if (this.findValidProductionPosition(out position))
					{
						Resource resource = Resource.create(ResourceTypeList.OreInstance, position, Location.Exterior);
						resource.setRotation(this.mObject.transform.rotation);
						resource.drop(Resource.State.Idle);
					}
				}
			}
		}

		// Function:    findValidProductionPosition
		//
		// Looks at the module's right and forward positions to see if a new resource can be
		// produced in the position factoring in terrain height.
		//
		// Parameters:
		//     dropPosition 	- The new position for the resource.
		//
		// Returns:
		//     True if a position is found, false if not after checking on the right, and then
		//     the left side of the module.
		private bool findValidProductionPosition(out Vector3 dropPosition)
		{
			Vector3 floorPosition;
			float maxFloorHeight = Singleton<TerrainGenerator>.getInstance().getFloorHeight() + 2.5f;
			// Tries a spot 1.5 radii in front and 2 units to the right, then the same spot on the
			// left. A spot is rejected when the floor there is more than 2.5 above the base floor.
			dropPosition = getPosition() + getTransform().forward * getRadius() * FlattenSize + getTransform().right * 2.0f;
			if (PhysicsUtil.findFloor(dropPosition, out floorPosition, 1280) && floorPosition.y <= maxFloorHeight)
			{
				return true;
			}
			dropPosition = getPosition() + getTransform().forward * getRadius() * FlattenSize - getTransform().right * 2.0f;
			if (PhysicsUtil.findFloor(dropPosition, out floorPosition, 1280) && floorPosition.y <= maxFloorHeight)
			{
				return true;
			}
			dropPosition = Vector3.zero;
			return false;
		}

		// Function:    getLocation
		public override Location getLocation()
		{
			if (mModuleType != null)
			{
				return (!mModuleType.isExterior()) ? Location.Interior : Location.Exterior;
			}
			return Location.Exterior;
		}	

		// Function:    isVital
		public override bool isVital()
		{
			float sizeFactor = getSizeFactor();
			return hasFlag(ModuleType.FlagAirlock)
				|| mModuleType.getPowerCollection(mSizeIndex) > 0 
				|| mModuleType.getWaterGeneration(sizeFactor) > 0 
				|| mModuleType.getOxygenGeneration(sizeFactor) > 0 
				|| getMaxPowerGeneration() > 0 
				|| mModuleType.getPowerStorageCapacity(sizeFactor) > 0 
				|| mModuleType.getWaterStorageCapacity(sizeFactor) > 0;
		}

		// Function:    removeGeometry
		public void removeGeometry(Connection link)
		{
			if (this.mModel != null)
			{
				Module module = this;
				Module otherModule = (Module)((link.getLink(0) != this) ? link.getLink(0) : link.getLink(1));
				// Holes are cut in the dome meshes and base meshes where the connection meets the
				// wall. Larger connections use a bigger sphere, placed lower and further out.
				Vector3 position = module.getPosition();
				Vector3 otherPosition = otherModule.getPosition();
				Vector3 direction = otherPosition - position;
				direction.y = 0f;
				direction.Normalize();
				float radius = module.getRadius();
				float linkRadius = link.getRadius();
				float value_hole_offset = 0.5f;
				float sphere_radius = 2.0f;
				float value_hole_position = 0.25f;

				// We want to put holes in the pieces mesh on the connection side to accommodate 
				// larger mesh pieces.
				if (link.getSizeIndex() != 0)
				{
					sphere_radius = 2.5f;
					value_hole_offset = 0.25f;
					value_hole_position = 0.375f;
				}
				Vector3 wallPoint = position + direction * radius;
				foreach (Transform transform in this.mModel.transform)
				{
					GameObject child = transform.gameObject;
					if (this.isDomeMesh(child))
					{
						MeshFilter meshFilter = child.GetComponent<MeshFilter>();
						if (meshFilter != null)
						{
							Vector3 holeCenter = child.transform.InverseTransformPoint(wallPoint + direction * value_hole_position);
							MeshUtil.makeSphericHole(meshFilter.mesh, holeCenter + Vector3.up * value_hole_offset, sphere_radius);
							// The edited mesh copies are tracked so that end and createModels can
							// free them.
							this.mMeshes.add(meshFilter.mesh);
						}
					}
					if (this.isBaseMesh(child))
					{
						Vector3 baseHoleCenter = child.transform.InverseTransformPoint(wallPoint);
						MeshFilter baseMeshFilter = child.GetComponent<MeshFilter>();
						if (baseMeshFilter != null)
						{
							MeshUtil.makeSphericHole(baseMeshFilter.mesh, baseHoleCenter + Vector3.up * 0.5f, linkRadius);
							this.mMeshes.add(baseMeshFilter.mesh);
						}
					}
				}
			}
		}

		// Function:    isDomeMesh
		private bool isDomeMesh(GameObject gameObject)
		{
			return gameObject.tag == "DomeOpaque" || gameObject.tag == "DomeTranslucent" || gameObject.tag == "DomeStaticTranslucent" || gameObject.tag == "DomeStatic" || gameObject.tag == "DomeMobile";
		}

		// Function:    isBaseMesh
		private bool isBaseMesh(GameObject gameObject)
		{
			return gameObject.tag == "DomeBase";
		}

		// Function:    getHelpId
		public override string getHelpId()
		{
			return mModuleType.GetType().Name.Replace("ModuleType", string.Empty);
		}

        // Function:    canPlaceModule
        //
        // Check to see if the prospective module is okay to place in the selected area
        // based on other factors.
        public bool canPlaceModule(Vector3 position, Vector3 normal, float size)
		{
			float floorHeight = Singleton<TerrainGenerator>.getInstance().getFloorHeight();
			float distance_from_floor = position.y - floorHeight;
			// Modules with FlagMine fall in the Mine category. They must sit between 1 and 3 units
			// above the base floor (5 and 15 floor heights), while other modules must be within
			// ±0.1 of it.
			if (hasFlag(ModuleType.FlagMine)) {
				// Is it close enough or too close to the floor?
				if (distance_from_floor < FloorHeight*5.0f || distance_from_floor > FloorHeight*15.0f) {
					return false;
				}
			}
            else if (distance_from_floor > FloorHeight*0.5f || distance_from_floor < -FloorHeight*0.5f) {
                return false;
            }
			// Samples the terrain on a ring 1.5 times the module radius. Dividing by √2 places the
			// four diagonal samples on the same circle. For a size of 10, the ring radius is 7.5
			// and the diagonals sit at 5.30 on each axis.
			float radius = size * 0.5f;
			radius *= FlattenSize;
			float diagonal = radius / 1.41421354f;
			Vector3[] positions = new Vector3[]
			{
				position + new Vector3(radius, 0f, 0f),
				position + new Vector3(-radius, 0f, 0f),
				position + new Vector3(0f, 0f, radius),
				position + new Vector3(0f, 0f, -radius),
				position + new Vector3(diagonal, 0f, diagonal),
				position + new Vector3(diagonal, 0f, -diagonal),
				position + new Vector3(-diagonal, 0f, diagonal),
				position + new Vector3(-diagonal, 0f, -diagonal)
			};
			Vector3 intersection;
			if (hasFlag(ModuleType.FlagMine))
			{
				bool anyNearFloor = false;
				for (int i = 0; i < positions.Length; i++)
				{
					PhysicsUtil.findFloor(positions[i], out intersection, Constants.LayerMaskTerrain);
					if (intersection.y < floorHeight + 1f && intersection.y > floorHeight - 1f)
					{
						anyNearFloor = true;
						break;
					}
				}
				if (!anyNearFloor)
				{
					return false;
				}
			}
			else
			{
				for (int j = 0; j < positions.Length; j++)
				{
					PhysicsUtil.findFloor(positions[j], out intersection, Constants.LayerMaskTerrain);
					// Each non-mine sample must lie between 1 below and 2 above the floor height,
					// otherwise the ground is too uneven for the foundation.
					if (intersection.y > floorHeight + 2f || intersection.y < floorHeight - 1f)
					{
						return false;
					}
				}
			}
			// From here on the checks run at the floor height, not at the raw cursor height.
			position.y = floorHeight;
			// Placement is limited to 375 units from the point (1000, 1000).
			Vector2 mapCenter = new Vector2(2000f, 2000f) * 0.5f;
			float distanceFromCenter = (mapCenter - new Vector2(position.x, position.z)).magnitude;
			if (distanceFromCenter > 375f)
			{
				return false;
			}
			// Once anything besides this module exists, a new module must be linkable to at least
			// one other module at the candidate position.
			if (Construction.mConstructions.Count > 1 && !anyPotentialLinks(position))
			{
				return false;
			}
			// The sweep starts 20 units up and travels 40 units down, reaching its radius plus 9
			// around the spot. Any connection hit rejects the spot, and other constructions must
			// leave a rim-to-rim gap of at least 9 (MinSeparation).
			RaycastHit[] hits = Physics.SphereCastAll(position + Vector3.up * 20f, size * 0.5f + 9f, Vector3.down, 40f, 4198400);
			if (hits != null)
			{
				for (int k = 0; k < hits.Length; k++)
				{
					RaycastHit raycastHit = hits[k];
					GameObject rootObject = raycastHit.collider.gameObject.transform.root.gameObject;
					Construction construction = Construction.mConstructionDictionary[rootObject];
					if (construction != null)
					{
						if (construction is Connection)
						{
							return false;
						}
						float gap = (position - construction.getPosition()).magnitude - getRadius() - construction.getRadius();
						if (gap < 9f)
						{
							return false;
						}
					}
					else
					{
						Debug.LogWarning("Not hitting construction: " + rootObject.name);
					}
				}
			}
			// Two further clearance checks follow: a 10-unit margin against one layer mask, then a
			// 2-unit margin against another.
			if (Physics.CheckSphere(position, size * 0.5f + 10f, Constants.LayerMaskShips))
			{
				return false;
			}
			if (Physics.CheckSphere(position, size * 0.5f + 2f, Constants.LayerMaskResources))
			{
				return false;
			}
			if (hasFlag(ModuleType.FlagMine))
			{
				Vector3 flatNormal = new Vector3(normal.x, 0f, normal.z).normalized;
				// 0.866025448 is cos 30°. A mine is turned to face the surface normal only when it
				// is more than 30° off, so small cursor moves do not spin it.
				if (Vector3.Dot(mObject.transform.forward, flatNormal) < 0.866025448f)
				{
					mObject.transform.forward = flatNormal;
				}
			}
			return true;
		}

		// Function:    calculateCost
		public override ResourceAmounts calculateCost()
		{
			return mModuleType.calculateCost(mSizeIndex);
		}

        // Function:    calculateRecycleAmounts
        // inherited
        public override ResourceAmounts calculateRecycleAmounts()
        {
            ResourceAmounts resourceAmounts = new ResourceAmounts();
            if (isBuilt())
            {
                resourceAmounts = calculateCost();
                if (isExtremelyDamaged())
                {
                    // An extremely damaged module returns one less of each resource before the 80%
                    // cut.
                    for (int i = 0; i < resourceAmounts.getCount(); i++)
                    {
                        ResourceAmount resourceAmount = resourceAmounts.get(i);
                        resourceAmount.setAmount(resourceAmount.getAmount() - 1);
                    }
                }
                for (int j = 0; j < resourceAmounts.getCount(); j++)
                {
                    ResourceAmount resourceAmount = resourceAmounts.get(j);
                    // Refund is 80% rounded up: a cost of 10 returns 8, and a damaged cost of 10
                    // becomes 9, then 7.2, rounded up to 8.
                    resourceAmount.setAmount(Mathf.CeilToInt(resourceAmount.getAmount() * 0.8f));
                }
            }
            foreach (ConstructionComponent component in mComponents)
            {
                if (component.isBuilt())
                {
                    resourceAmounts.add(component.calculateRecycleAmounts());
                }
            }
            if (anyBuiltInteriorLinks())
            {
                // With a built interior link, the first interior link is not refunded and every
                // other link is. Without one, every link after index 0 is refunded.
                bool skippedInteriorLink = false;
                for (int k = 0; k < mLinks.Count; k++)
                {
                    if (mLinks[k].getLocation() == Location.Interior && !skippedInteriorLink)
                    {
                        skippedInteriorLink = true;
                    }
                    else
                    {
                        resourceAmounts.add(mLinks[k].calculateRecycleAmounts());
                    }
                }
            }
            else
            {
                for (int l = 1; l < mLinks.Count; l++)
                {
                    resourceAmounts.add(mLinks[l].calculateRecycleAmounts());
                }
            }
            return resourceAmounts;
        }

		// Function:    anyPotentialLinks
		private bool anyPotentialLinks(Vector3 overridePosition)
		{
			for (int i = 0; i < mModules.Count; i++)
			{
				Module module = mModules[i];
				if (module != null && module != this && Connection.canLink(this, module, overridePosition, module.getPosition()))
				{
					return true;
				}
			}
			return false;
		}

		// Function:    showPlacementUi
		public void showPlacementUi()
		{
			if (mLinkableModuleLines != null)
			{
				UnityEngine.Object.Destroy(mLinkableModuleLines);
			}
			if (mValidPosition)
			{
				mLinkableModuleLines = new GameObject();
				mLinkableModuleLines.transform.parent = mObject.transform;
				for (int i = 0; i < Construction.mConstructions.Count; i++)
				{
					Module module = Construction.mConstructions[i] as Module;
					if (module != null && module != this && Connection.canLink(this, module))
					{
						Vector3 direction = module.getFloorPosition() - getFloorPosition();
						direction.y = 0f;
						direction.Normalize();
						Vector3 start = getFloorPosition() + (direction * getRadius());
						Vector3 end = module.getFloorPosition() - (direction * module.getRadius());
						Util.createLine(start, end, mLinkableModuleLines, 0.5f);
					}
				}
			}
			float actionRadius = getActionRadius();
			if (actionRadius > 0d && mActionRadius == null)
			{
				mActionRadius = Selection.addActionRadius(this, actionRadius);
			}
		}

		// Function:    removeLink
		public override void removeLink(Construction construction)
		{
			base.removeLink(construction);
			if (getLocation() == Location.Interior) {
				if (isBuilt()) {
					// Removing a link rebuilds the model and recuts the holes for the remaining
					// built interior links.
					createModels(mModuleType);
					setupLayers();
					for (int i = 0; i < mLinks.Count; i++) {
						Connection connection = (Connection)mLinks[i];
						if (connection.isBuilt() && connection.getLocation() == Location.Interior) {
							removeGeometry(connection);
						}
					}
				}
				refreshProps();
				updateTopRender(0f, true);
			}
		}

		// Function:    setupLayers
		//
		// This recursively sets the layer for the floor and props to make
		// sure they render correctly. All module objects should have been
		// created by createModels.
		//
		// Additionally, uses the same method to recursively set the layer
		// on the entire model (so the layer change will be visible).
		private void setupLayers()
		{
			GameObjectExtensions.setLayerRecursive(mModel, Constants.LayerConstructions);
			if (getLocation() == Location.Interior) {
				if (mObjectFloor != null) {
					GameObjectExtensions.setLayerRecursive(mObjectFloor, Constants.LayerInteriorFloors);
				}
			} else if (mObjectFloor != null) {
				GameObjectExtensions.setLayerRecursive(mObjectFloor, Constants.LayerExteriorFloors);
			}
			List<GameObject> props = GameObjectExtensions.findTaggedObjects(mModel, "DomeProp");
			for (int i = 0; i < props.Count; i++) {
				GameObjectExtensions.setLayerRecursive(props[i], Constants.LayerProps);
			}
		}

		// Function:    updateGaugeEffect
		//
		// Updates the display gauge with the current level of power in the system by
		// passing the value to the Gauge MaterialPropertyBlock.
		private void updateGaugeEffect()
		{
			if (this.mPowerStorageIndicator != null && this.mPowerStorageIndicator.isValidValue())
			{
				GameObject gauge = this.mModel.findTaggedObject("Gauge");
				if (gauge != null)
				{
					float plugged = 0f;
					// The plugged flag is on while power storage is discharging into the grid.
					if (this.mGrid != null && this.mGrid.getCollector(GridResource.Power) == this && this.mGrid.getBalance(GridResource.Power) < 0f)
					{
						plugged = 1f;
					}
					Renderer gaugeRenderer = gauge.GetComponent<Renderer>();
					MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
					materialPropertyBlock.SetFloat(ShaderProperty.Plugged, plugged);
					materialPropertyBlock.SetFloat(ShaderProperty.FillRatio, this.mPowerStorageIndicator.getRatio());
					gaugeRenderer.SetPropertyBlock(materialPropertyBlock);
				}
			}
		}

		// Function:    updateTankEffect
		//
		// Updates the display gauge with the current level of water in the system by
		// passing the value to the Tank MaterialPropertyBlock.
		private void updateTankEffect()
		{
			if (mWaterStorageIndicator != null && mWaterStorageIndicator.isValidValue()) {
				float ratio = mWaterStorageIndicator.getRatio();
				GameObject tank = mModel.findTaggedObject("Tank");
				if (tank != null) {
					Renderer tankRenderer = tank.GetComponent<Renderer>();
					MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
					materialPropertyBlock.SetFloat(ShaderProperty.FillRatio, ratio);
					tankRenderer.SetPropertyBlock(materialPropertyBlock);
				}
			}
		}	

		// Function:    canPlaceComponent
		public bool canPlaceComponent(ConstructionComponent component)
		{
			bool result = true;
			if (mComponentLocations != null)
			{
				// When the model has anchor points, components snap to the nearest one instead of
				// following the layout rules.
				snapToComponentLocation(component);
			}
			else
			{
				clampComponentPosition(component);
				result = isValidLayoutPosition(component);
			}

			return !intersectsAnyComponents(component) && result;
		}

		// Function:    snapToComponentLocation
		private void snapToComponentLocation(ConstructionComponent component)
		{
			SimpleTransform closest = null;
			float closestSqrDistance = float.PositiveInfinity;
			int count = mComponentLocations.Length;
			for (int i = 0; i < count; i++) {
				float sqrMagnitude = (mComponentLocations[i].getPosition() - component.getPosition()).sqrMagnitude;
				if (sqrMagnitude < closestSqrDistance)	{
					closestSqrDistance = sqrMagnitude;
					closest = mComponentLocations[i];
				}
			}
			component.setPosition(closest.getPosition());
			component.setRotation(closest.getRotation());
		}

		// Function:    clampComponentPosition
		// Forces the component position inside the module, keeping a margin from the edge for
		// cross and circular layouts.
		private void clampComponentPosition(ConstructionComponent component)
		{
			if (!component.hasFlag(ComponentType.FlagWallComponent)) {
				ModuleType.LayoutType layoutType = mModuleType.getLayoutType();
				Vector3 position = getPosition();
				// Cross and circular layouts keep components 1 unit from the wall. For example,
				// radius 6.25 with a component of radius 1 allows a centre up to 4.25 from the
				// middle.
				float wallMargin = (layoutType == ModuleType.LayoutType.Cross || layoutType == ModuleType.LayoutType.Circular) ? 1f : 0f;
				float radius = getRadius();
				float componentRadius = component.getRadius();
				float maxDistance = radius - componentRadius - wallMargin;
				if ((component.getPosition() - position).sqrMagnitude > maxDistance * maxDistance) {
					Vector3 direction = (component.getPosition() - position).normalized;
					component.setPosition(position + direction * maxDistance);
				}
			}
		}

		// Function:    intersectsAnyComponents
		// This checks the positioned construction against all other components (i.e. objects attached to a module 
		// that are nonstatic) to determine if the value intersects them.
		private bool intersectsAnyComponents(ConstructionComponent component)
		{
			int count = mComponents.Count;
			for (int i = 0; i < count; i++) {
				ConstructionComponent constructionComponent = mComponents[i];
				if (constructionComponent.hasFlag(ComponentType.FlagWallComponent)) {
					Transform anchorPoint = constructionComponent.getAnchorPoint(-1);
					// Blocks positions within 1 unit of a wall-mounted component's anchor.
					if (anchorPoint != null && (component.getPosition() - anchorPoint.position).sqrMagnitude < 1f) {
						return true;
					}
				}
				if (constructionComponent != component && constructionComponent.intersects(component)) {
					return true;
				}
			}
			return false;
		}

		// Function:    isValidLayoutPosition
		// Checks the position of a new component to determine if it's valid based on the <LayoutType>
		// for the module hosting it and its distance to the module's links. This function
		// also snaps and rotates the component to fit the layout.
		public bool isValidLayoutPosition(ConstructionComponent component)
		{
			float radius_of_module = getRadius();
			float radius_of_component = component.getRadius();
			Vector3 localPosition = mObject.transform.InverseTransformPoint(component.getPosition());
			ModuleType.LayoutType layoutType = mModuleType.getLayoutType();
			bool hasNoFoundation = component.hasFlag(ComponentType.FlagWallComponent);
			Vector3 floorPosition = getFloorPosition();
			if (component.hasFlag(ComponentType.FlagWallComponent))
			{
				Vector3 direction = (component.getPosition() - floorPosition).normalized;
				direction.y = 0f;
				direction.Normalize();
				float wallDistance = component.hasFlag(ComponentType.FlagHangingComponent) ? radius_of_module : (radius_of_module - component.getComponentType().getWallSeparation());
				// Wall-mounted components are pushed to 95% of the wall distance and turned to
				// face the centre. 57.29578 converts radians to degrees.
				component.setPosition(floorPosition + direction * wallDistance * 0.95f);
				direction = -getTransform().InverseTransformDirection(direction);
				component.setRotation(Mathf.Atan2(direction.x, direction.z) * 57.29578f);
				Transform anchorPoint = component.getAnchorPoint(-1);
				if (anchorPoint != null && !isHittingComponent(anchorPoint.position))
				{
					return false;
				}
			}
			float scaledRadius;
			if (hasFlag(ModuleType.FlagSnapComponents) && !component.hasFlag(ComponentType.FlagWallComponent))
			{
				// Snaps to a grid whose cells are 2.05 component radii wide, placing components in
				// cell centres. In a cross layout, the grid is shifted 0.625 away from each axis
				// to leave the central paths clear. For example, with radius 1 and a normal
				// layout, x = 3 snaps to 1.5 × 2.05 = 3.075.
				scaledRadius = radius_of_component * 2.05f;
				float axisOffset = (layoutType == ModuleType.LayoutType.Cross) ? 0.625f : 0f;
				if (Math.Abs(localPosition.x) > axisOffset)
				{
					localPosition.x -= axisOffset * Mathf.Sign(localPosition.x);
				}
				if (Math.Abs(localPosition.z) > axisOffset)
				{
					localPosition.z -= axisOffset * Mathf.Sign(localPosition.z);
				}
				Vector3 cell = MathUtil.Floor(localPosition / scaledRadius) + new Vector3(0.5f, 0f, 0.5f);
				// The offset is added back on the side each coordinate came from.
				localPosition = scaledRadius * cell + MathUtil.Sign(cell) * axisOffset;
				Vector3 worldOffset = mObject.transform.right * localPosition.x + mObject.transform.forward * localPosition.z;
				component.setPosition(getFloorPosition() + worldOffset);
			}
			if (component.hasFlag(ComponentType.FlagKeepAnchorPointAwayFromCorridor))
			{
				Transform anchorPoint = component.getAnchorPoint(-1);
				Vector3 localAnchor = mObject.transform.InverseTransformPoint(anchorPoint.position);
				if (Mathf.Abs(localAnchor.x) < 0.5f || Mathf.Abs(localAnchor.z) < 0.5f)
				{
					component.setRotation(component.getRotation() + 90f);
				}
			}
			if (component.hasFlag(ComponentType.FlagFaceCorridor))
			{
				if (Mathf.Abs(localPosition.z) > FoundationSize)
				{
					component.setRotation((localPosition.x < 0f) ? 90f : (-90f));
				}
				else if (localPosition.z > 0f && localPosition.z < 2f)
				{
					component.setRotation(180f);
				}
				else
				{
					component.setRotation(0f);
				}
			}
			localPosition.y = 0f;
			if (component.hasFlag(ComponentType.FlagQuadrantAutoRotation))
			{
				scaledRadius = radius_of_component * FoundationSize;
				// Components placed beyond 2 radii on either axis turn 90°.
				if (Math.Abs(localPosition.x) > scaledRadius || Math.Abs(localPosition.z) > scaledRadius)
				{
					component.setRotation(90f);
				}
				else
				{
					component.setRotation(0f);
				}
			}
			if (isNextToLink(component))
			{
				return false;
			}
			if (layoutType == ModuleType.LayoutType.Cross && !hasNoFoundation)
			{
				float maxDistance = radius_of_module - 1f - radius_of_component;
				float minAxisDistance = radius_of_component + CrossLayoutCenterSpacing;
				// In a cross layout, components must fit inside the wall margin and stay at least
				// their radius plus 0.25 off both axes, which keeps the paths walkable.
				return localPosition.sqrMagnitude <= maxDistance * maxDistance && Mathf.Abs(localPosition.x) >= minAxisDistance && Mathf.Abs(localPosition.z) >= minAxisDistance;
			}
			if (layoutType == ModuleType.LayoutType.Circular && !hasNoFoundation)
			{
				float maxDistance = radius_of_module - 1f - radius_of_component;
				return localPosition.sqrMagnitude < maxDistance * maxDistance;
			}
			return true;
		}

		// Function: 	recycleLinkComponents
		private void recycleLinkComponents()
		{
			for (int i = 0; i < mComponents.Count; i++)
			{
				ConstructionComponent constructionComponent = mComponents[i];
				if (isNextToLink(constructionComponent))
				{
					constructionComponent.recycle();
					constructionComponent.destroy();
					// Steps back because the destroyed component is expected to leave mComponents.
					i--;
				}
			}
		}

		// Function:    isNextToLink
		private bool isNextToLink(ConstructionComponent component)
		{
			if (component.hasFlag(ComponentType.FlagWallComponent))
			{
				float radius = component.getRadius();
				float moduleRadius = getRadius();
				int count = mLinks.Count;
				for (int i = 0; i < count; i++)
				{
					Connection connection = (Connection)mLinks[i];
					if (connection.getLocation() == Location.Interior)
					{
						Vector3 direction = (connection.getPosition() - getPosition()).normalized;
						Vector3 opening = getPosition() + direction * moduleRadius;
						// The overlap test allows 0.5 of slack between the component and the
						// opening of the link.
						if ((opening - component.getPosition()).magnitude < connection.getRadius() + radius - 0.5f)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		// Function:    findStorageSlot
		public StorageSlot findStorageSlot(Vector3 position)
		{
			if (mResourceStorage != null) {
				return mResourceStorage.findFreeSlot(position);
			}
			return null;
		}

		// Function:    getEmptyStorageSlotCount
		public int getEmptyStorageSlotCount()
		{
			if (mResourceStorage != null) {
				return mResourceStorage.getEmptySlotCount();
			}
			return 0;
		}

		// Function:    setLocked
		public override void setLocked(bool locked)
		{
			if (locked != mLocked) {
				base.setLocked(locked);
				for (int i = 0; i < mLinks.Count; i++) {
					Connection connection = (Connection)mLinks[i];
					connection.updateLockVisibility();
				}
			}
		}

		// Function:    getResourcePositions
		public override List<Vector2> getResourcePositions()
		{
			return mModuleType.getResourcePositions(mSizeIndex);
		}		

		// Function:    getRepairResource
		public override ResourceType getRepairResource()
		{
			return mModuleType.getRepairResource();
		}

		// Function:    getRepairRadius
		public override float getRepairRadius()
		{
			return this.mRepairRadius;
		}

		// Function:    autoRotate
		public void autoRotate(Connection connection)
		{
			mObject.transform.localRotation = Quaternion.LookRotation((connection.getPosition() - getPosition()).normalized);
		}	

		// Function:    getRadius
		// (inherited)
		//
		// Returns the radius of the <Module>. The index is used to return the appropriate <Module> size 
		// (and therefore radius).
		//
		// Returns:
		//      The radius as a float.
		public override float getRadius()
		{
			// Radius is half the diameter: size index 2 gives 12.5 / 2 = 6.25.
			return ValidSizes[this.mSizeIndex] * 0.5f;
		}

		// Function:    getFloorPosition
		// (inherited)
		//
		// Returns the position of the module on the floor (but elevated $FloorHeight meters from it).
		public override Vector3 getFloorPosition()
		{
			return mObject.transform.position + Vector3.up * FloorHeight;
		}

		// Function:    getPowerStorageIndicator
		public Indicator getPowerStorageIndicator()
		{
			return mPowerStorageIndicator;
		}	

		// Function:    getWaterStorageIndicator
		public Indicator getWaterStorageIndicator()
		{
			return mWaterStorageIndicator;
		}	

		// Function:       setOperatorComponent
		public void setOperatorComponent(ConstructionComponent operatorComponent)
		{
			if (this.mAnimation != null)
			{
				if (this.mOperatorComponent == null && operatorComponent != null)
				{
					// Clip 0 plays when an operator arrives and clip 1 when the operator leaves.
					this.mAnimation.Play(this.mAnimationNames[0]);
				}
				else if (this.mOperatorComponent != null && operatorComponent == null)
				{
					this.mAnimation.Play(this.mAnimationNames[1]);
				}
			}
			this.mOperatorComponent = operatorComponent;
			if (!this.isDestroyed())
			{
				this.updateWarnings();
			}
		}

		// Function:    anyWaterGeneratingComponents
		public override bool anyWaterGeneratingComponents()
		{
			ComponentType[] componentTypes = mModuleType.getComponentTypes(mSizeIndex);
			if (componentTypes != null)
			{
				for (int i = 0; i < componentTypes.Length; i++)
				{
					if (componentTypes[i].getWaterGeneration() != 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		// Function:    setTargetMeteor
		public void setTargetMeteor(GameObject meteor)
		{
			mTargetMeteor = meteor;
		}

		// Function:    getCategory
		private Module.Category getCategory()
		{
			// Categories are checked in order, and the first match wins.
			if (hasFlag(ModuleType.FlagAirlock))
			{
				return Module.Category.Airlock;
			}
			if (hasFlag(ModuleType.FlagLightningRod))
			{
				return Module.Category.LightningRod;
			}
			if (hasFlag(ModuleType.FlagMine))
			{
				return Module.Category.Mine;
			}
			if (hasFlag(ModuleType.FlagStorage))
			{
				return Module.Category.Storage;
			}
			if (getPowerStorageCapacity() > 0)
			{
				return Module.Category.PowerStorage;
			}
			if (getWaterStorageCapacity() > 0)
			{
				return Module.Category.WaterStorage;
			}
			// Any component type with stored resources makes the module a container, unless an
			// earlier category matched first.
			ComponentType[] componentTypes = mModuleType.getComponentTypes(mSizeIndex);
			if (componentTypes != null)
			{
				for (int i = 0; i < componentTypes.Length; i++)
				{
					if (componentTypes[i].getStoredResources() != null)
					{
						return Module.Category.StorageComponentContaner;
					}
				}
			}
			return Module.Category.Count;
		}	

		// Function:    getBuildTarget
		//
		// Called to get the target position of construction.
		//
		// Parameters:
		//		direction - Out param to determine the direction for the given build target.
		//
		// Returns:
		//		A Vector3 position in world space.
		public override Vector3 getBuildTarget(Vector3 currentPosition, out Vector3 direction)
		{
			if (mBuildTasks != null && mBuildTasks.Count > 0)
			{
				// The index is clamped so it stays within the task list after the last task.
				BuildTask buildTask = mBuildTasks[Mathf.Min(mCurrentBuildTask, mBuildTasks.Count - 1)];
				if ((buildTask.getPosition() - getPosition()).sqrMagnitude > 0.5f)
				{
					direction = (getPosition() - buildTask.getPosition()).normalized;
				}
				else
				{
					direction = (getPosition() - currentPosition).normalized;
				}
				direction = buildTask.getBuildDirection(direction);
				// Workers stand 0.75 beyond the task's z extent, on the side the build direction
				// points from.
				return buildTask.getPosition() - direction * (buildTask.getExtents().z + 0.75f);
			}
			direction = Vector3.forward;
			return getPosition() - direction * getRadius();
		}

		// Function:    getSignAnchor
		public override Transform getSignAnchor()
		{
			if (isBuilt())
			{
				return mObjectSignAnchor.transform;
			}
			return mObject.transform;
		}

		// Function:    getSignYOffset
		public override float getSignYOffset()
		{
			return 2.5f;
		}

		// Function:    getSignSize
		public override float getSignSize()
		{
			return 2.5f;
		}

		// Function:    getModuleCamera
		public GameObject getModuleCamera()
		{
			return mModuleCamera;
		}

		// Function:    isCloseCameraAvailable
		public override bool isCloseCameraAvailable()
		{
			return mModuleCamera != null;
		}

		// Function:    getActionRadius
		public override float getActionRadius()
		{
			return mModuleType.getActionRadius(mSizeIndex);
		}

		// Function:    onImpact
		public override void onImpact(ImpactType impactType)
		{
			base.onImpact(impactType);
			if (mWaterStorageIndicator != null)
			{
				mWaterStorageIndicator.setValue(0f);
			}
			if (mPowerStorageIndicator != null)
			{
				mPowerStorageIndicator.setValue(0f);
			}
			if (getLocation() == Location.Interior)
			{
				ParticleSystemData particleSystemData = Singleton<ParticleManager>.getInstance().create(ResourceList.getInstance().Particles.ShatterDome);
				GameObject shatter = particleSystemData.getGameObject();
				shatter.transform.localScale = Vector3.one * getRadius();
				shatter.transform.position = getPosition();
				Singleton<ParticleManager>.getInstance().autoDelete(particleSystemData);
			}
		}

		// Function:    hasPriorityControls
		public override bool hasPriorityControls(out bool buttonHighPriority)
		{
			if (hasFlag(ModuleType.FlagPriorityControls))
			{
				buttonHighPriority = !isHighPriority();
				return true;
			}
			// Modules that are merely placed offer priority controls only before any build
			// progress.
			if (getState() == BuildableState.Placed && mBuildProgress.getValue() == 0f)
			{
				buttonHighPriority = !isHighPriority();
				return true;
			}
			buttonHighPriority = false;
			return false;
		}

		// Function:    setPositionY
		public void setPositionY(float y)
		{
			Vector3 position = mObject.transform.position;
			position.y = y;
			mObject.transform.position = position;
		}

		// Function:    rechargeGrid
		public void rechargeGrid()
		{
			if (mGrid != null)
			{
				// Refills the gathered amount to one full collection. updateGridRecharge then
				// hands it to the grid over the following seconds.
				mGatheredPower = mModuleType.getPowerCollection(mSizeIndex);
			}
		}
	#endregion

	#region Static
    	// Function:    linkModules
    	// static
		public static void linkModules(Module m1, Module m2, bool renderTops)
		{
			if (Connection.canLink(m1, m2)) {
				Connection connection = Connection.create(m1, m2);
				connection.onUserPlaced();
				connection.setRenderTop(renderTops);
				m1.recycleLinkComponents();
				m2.recycleLinkComponents();
			}
		}

		// Function:    findClosest
		// static
		//
		// Finds the closest module position to the indicated position.
		//
		// Parameters:
		//      position    - The position of the <Module> to find in world space.
		//
		// Returns:
		//      The <Module>.
		public static Module findClosest(Vector3 position)
		{
			float max_distance = float.MaxValue;
			Module result = null;
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				float sqrMagnitude = (module.getPosition() - position).sqrMagnitude;
				if (sqrMagnitude < max_distance) {
					result = module;
					max_distance = sqrMagnitude;
				}
			}
			return result;
		}	

		// Function:    findClosestModule
		// static
		public static Module findClosestModule(Vector3 position, Module.Category category)
		{
			List<Module> categoryModules = mModuleCategories[(int)category];
			float closestSqrDistance = float.MaxValue;
			Module result = null;
			if (categoryModules != null) {
				int count = categoryModules.Count;
				for (int i = 0; i < count; i++) {
					Module module = categoryModules[i];
					float sqrMagnitude = (module.getPosition() - position).sqrMagnitude;
					if (sqrMagnitude < closestSqrDistance) {
						result = module;
						closestSqrDistance = sqrMagnitude;
					}
				}
			}
			return result;
		}	

		// Function:    findStorage
		// static
		//
		// Finds a module of the storage category that's operational, not over capacity, survivable to 
		// the character, and uses the character's position to locate.
		public static Module findStorage(Character character)
		{
			float min_distance = float.MaxValue;
			Module result = null;
			Vector3 position = character.getPosition();
			List<Module> storage_modules = mModuleCategories[(int)Category.Storage];
			if (storage_modules != null) {
				int count = storage_modules.Count;
				for (int i = 0; i < count; i++) {
					Module module = storage_modules[i];
					// Requires more empty slots than characters already heading here, so this
					// character also gets a slot.
					if (module.isOperational() && module.isSurvivable(character) && module.getEmptyStorageSlotCount() > module.getPotentialUserCount(character)) {
						float sqrMagnitude = (module.getPosition() - position).sqrMagnitude;
						if (sqrMagnitude < min_distance) {
							result = module;
							min_distance = sqrMagnitude;
						}
					}
				}
			}
			return result;
		}

		// Function:    findStorageComponent
		// static
		//
		// Loops all the storage components and determines whether it meets the criterion (operational, survivable
		// and potential user count). Then finds the nearest one based upon resource type.
		public static ConstructionComponent findStorageComponent(Character character, ResourceType resourceType)
		{
			float min_distance = float.MaxValue;
			ConstructionComponent result = null;
			Vector3 position = character.getPosition();
			List<Module> storage_component_modules = mModuleCategories[(int)Category.StorageComponentContaner];
			if (storage_component_modules != null) {
				int count = storage_component_modules.Count;
				for (int i = 0; i < count; i++) {
					Module storage_module = storage_component_modules[i];
					if (storage_module.isOperational() && storage_module.isSurvivable(character)) {
						List<ConstructionComponent> storage_module_components = storage_module.getComponents();
						int componentCount = storage_module_components.Count;
						for (int j = 0; j < componentCount; j++) {
							ConstructionComponent component = storage_module_components[j];
							if (component.isOperational()) {
								List<ResourceType> storedResources = component.getComponentType().getStoredResources();
								if (storedResources != null && storedResources.Contains(resourceType) && component.getSpaceLeft() > component.getPotentialUserCount(character)) {
									float sqrMagnitude = (component.getPosition() - position).sqrMagnitude;
									if (sqrMagnitude < min_distance) {
										result = component;
										min_distance = sqrMagnitude;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		// Function:    findOperational
		// static
		public static Module findOperational(Character character, int flag, int maxTargeters = int.MaxValue)
		{
			float closestSqrDistance = float.MaxValue;
			Module result = null;
			Vector3 position = character.getPosition();
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				// Modules outside the dome skip the survivability check for the character.
				if (module.hasFlag(flag) && module.isOperational() && module.getPotentialUserCount(character) <= maxTargeters) {
					if (module.getLocation() == Location.Exterior || module.isSurvivable(character)) {
						float sqrMagnitude = (module.getPosition() - position).sqrMagnitude;
						if (sqrMagnitude < closestSqrDistance) {
							result = module;
							closestSqrDistance = sqrMagnitude;
						}
					}
				}
			}
			return result;
		}

		// Function:    findMine
		// static
		//
		// Finds a mine module that's operational, not over capacity, can be flagged as 
		// high priority.
		public static Module findMine(Character character, bool highPriority, int maxTargeters)
		{
			float min_distance = float.MaxValue;
			Module result = null;
			Vector3 from = character.getPosition();
			List<Module> mineModules = mModuleCategories[(int)Category.Mine];
			if (mineModules != null) {
				int count = mineModules.Count;
				for (int i = 0; i < count; i++) {
					Module module = mineModules[i];
					if (!highPriority || module.isHighPriority()) {
						if (module.isOperational() && module.getPotentialUserCount(character) <= maxTargeters) {
							float sqrMagnitude = (module.getPosition() - from).sqrMagnitude;
							if (sqrMagnitude < min_distance) {
								result = module;
								min_distance = sqrMagnitude;
							}
						}
					}
				}
			}
			return result;		
		}	

		// Function:    findClosestAirlock
		// static
        //
        // Finds the closest usable airlock to the provided exterior position.
        //
		public static Module findClosestAirlock(Character character, Vector3 exteriorPosition)
		{
			NavigationNode navigationNode = NavigationGraph.getExterior().findNearestNode(exteriorPosition);
			if (navigationNode != null)
			{
				List<AirlockDistance> airlockDistances = navigationNode.getAirlockDistances();
				if (airlockDistances != null)
				{
					float bestDistance = float.MaxValue;
					Module result = null;
					for (int i = 0; i < airlockDistances.Count; i++)
					{
						AirlockDistance airlockDistance = airlockDistances[i];
						Module airlock = airlockDistance.getAirlock();
						if (!airlock.isDestroyed() && airlock.isOperational() && airlock.isSurvivable(character))
						{
							// Each character already using an airlock adds 10 to its path
							// distance.
							float weightedDistance = airlockDistance.getDistance() + 10f * airlock.getPotentialUserCount(character);
							if (weightedDistance < bestDistance)
							{
								result = airlockDistance.getAirlock();
								bestDistance = weightedDistance;
							}
						}
					}
					if (result != null)
					{
						return result;
					}
				}
			}
			List<Module> airlocks = mModuleCategories[(int)Category.Airlock];
			if (airlocks != null)
			{
				float bestSqrDistance = float.MaxValue;
				Module fallbackAirlock = null;
				int colorIndex = (navigationNode != null) ? navigationNode.getColorIndex() : (-1);
				int count = airlocks.Count;
				for (int j = 0; j < count; j++)
				{
					Module module = airlocks[j];
					if (!module.isDestroyed() && module.isOperational() && module.isSurvivable(character))
					{
						float sqrDistance = (module.getPosition() - exteriorPosition).sqrMagnitude;
						float userPenalty = 10f * module.getPotentialUserCount(character);
						// The fallback compares squared distances, so the user penalty is squared
						// as well, keeping the two on the same scale. Only airlocks with the same
						// exterior colour index as the nearest node are accepted.
						sqrDistance += userPenalty * userPenalty;
						if (sqrDistance < bestSqrDistance)
						{
							int exteriorColorIndex = NavigationGraph.getExteriorColorIndex(module.getPosition());
							if (colorIndex == exteriorColorIndex)
							{
								fallbackAirlock = module;
								bestSqrDistance = sqrDistance;
							}
						}
					}
				}
				return fallbackAirlock;
			}
			return null;
		}
        

		// Function:    findOperational
		// static
		//
		// Finds an operational module that's not being targeted by too many people.
		public static Module findOperational(Vector3 position, int flag, int maxTargets = int.MaxValue)
		{
			float max_distance = float.MaxValue;
			Module result = null;
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				// Only exterior modules are considered, counted by targeters rather than potential
				// users.
				if (module.hasFlag(flag) && module.isOperational() && module.getTargeterCount() <= maxTargets && module.getLocation() == Location.Exterior) {
					float sqrMagnitude = (module.getPosition() - position).sqrMagnitude;
					if (sqrMagnitude < max_distance) {
						result = module;
						max_distance = sqrMagnitude;
					}
				}
			}
			return result;
		}

		// Function:    findOperational
		// static
		public static Module findOperational(ModuleType moduleType)
		{
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.isOperational() && module.getModuleType() == moduleType) {
					return module;
				}
			}
			return null;
		}	

		// Function:    findOfType
		// static
		public static Module findOfType(ModuleType moduleType)
		{
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.getModuleType() == moduleType) {
					return module;
				}
			}
			return null;
		}	

		// Function:    calculateTotalPrestige
		// static
		public static int calculateTotalPrestige()
		{
			int totalPrestige = 0;
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				if (mModules[i].isBuilt()) {
					totalPrestige += mModules[i].getModuleType().getPrestige();
				}
			}
			return totalPrestige;
		}	

		// Function:    isModuleTypeBuilt
		// static
        //
        // Checks to see of the <ModuleType> provided as been built and has a size index greater
        // than or equal to the one provided.
        //
        // Parameters:
        //      moduleType  - The type of the <Module> to check.
        //      minSize     - The size needed (a value between 0 and 4 to check the mSizeIndex value.
        //
        // Returns:
        //      True if a <Module> of that type and size has been built, false if not.
		//
		// See Also:
		//		<Module.mSizeIndex>
		//		<ModuleType>
		public static bool isModuleTypeBuilt(ModuleType moduleType, int minSize)
		{
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.isBuilt() && module.getModuleType() == moduleType && module.getSizeIndex() >= minSize) {
					return true;
				}
			}
			return false;
		}

		// Function:    isModuleTypePlaced
		// static
		public static bool isModuleTypePlaced(ModuleType moduleType, int minSize)
		{
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.getState() == BuildableState.Placed && module.getModuleType() == moduleType && module.getSizeIndex() >= minSize) {
					return true;
				}
			}
			return false;
		}

		// Function:    isModuleTypeBuilt
		// static
		// 
		// This is a wrapper for accessing the mModuleTypes field (a dictionary). This checks to see if 
		// a module of the type has been built.
		//
		// Parameters: 
		//     moduleType   - The <ModuleType> to check if the module is built. 
		//
		// Returns:
		//      True if the module is built, false if not.
		public static bool isModuleTypeBuilt(ModuleType moduleType)
		{
			return Construction.mModuleTypes.ContainsKey(moduleType);
		}		

		// Function:    findUnoperated
		// static
		public static Module findUnoperated(ModuleType moduleType)
		{
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.getModuleType() == moduleType && module.isPowered() && module.isUnoperated()) {
					return module;
				}
			}
			return null;
		}

		// Function:    calculateRadioInterceptionChance
		// static
		public static float calculateRadioInterceptionChance()
		{
			float chance = 0f;
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.isOperational() && !module.isUnoperated()) {
					float radioInterceptionChance = module.getModuleType().getRadioInterceptionChance(module.getSizeIndex());
					// Combines the chances as independent events, so the total never exceeds 1.
					// For example, 0.3 then 0.5 gives 0.3 + 0.7 × 0.5 = 0.65.
					chance += (1f - chance) * radioInterceptionChance;
				}
			}
			return chance;
		}	

		// Function:    calculateDisasterInterceptionChance
		// static
		public static float calculateDisasterInterceptionChance()
		{
			float chance = 0f;
			int count = mModules.Count;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.isOperational() && !module.isUnoperated()) {
					float disasterInterceptionChance = module.getModuleType().getDisasterInterceptionChance(module.getSizeIndex());
					// Uses the same independent-event combination as the radio chance.
					chance += (1f - chance) * disasterInterceptionChance;
				}
			}
			return chance;
		}		

		// Function:    findLaser
		// static
        // 
        // Finds the most charged idle, operational laser within range of the given position.
        //
		public static Module findLaser(Vector3 position)
		{
			int count = mModules.Count;
			float bestCharge = 0f;
			Module result = null;
			// 32400 is 180 squared. Lasers cover 180 units horizontally, because y is zeroed
			// before the distance check.
			float maxSqrDistance = 32400f;
			for (int i = 0; i < count; i++) {
				Module module = mModules[i];
				if (module.hasFlag(ModuleType.FlagAntiMeteorLaser) && module.isOperational() && module.mTargetMeteor == null) {
					Vector3 offset = module.getPosition() - position;
					offset.y = 0f;
					if (offset.sqrMagnitude < maxSqrDistance || Singleton<DebugManager>.getInstance().is100PercentInterceptionChance()) {
						float charge = module.mLaserChargeIndicator.getValue();
						// Only lasers more than half charged can take a target. Among those in
						// range, the most charged one wins rather than the nearest.
						if (charge > 0.5f && charge > bestCharge) {
							result = module;
							bestCharge = charge;
						}
					}
				}
			}
			return result;
		}		

		// Function:    clear
		//
		// Clears the lists of modules to empty.
		public static void clear()
		{
			// Category lists are emptied but kept, so later registrations reuse them.
			mModules.Clear();
			for (int i = 0; i < mModuleCategories.Length; i++) {
				if (mModuleCategories[i] != null) {
					mModuleCategories[i].Clear();
				}
			}
		}	

		// Function:    getOverallPowerStorageCapacity
		// static
		// 
		// Counts the total power storage capacity of all the modules in the power storage category.
		public static int getOverallPowerStorageCapacity()
		{
			List<Module> modules = mModuleCategories[(int)Category.PowerStorage];
			if (modules != null) {
				int count = modules.Count;
				int capacity = 0;
				for (int i = 0; i < count; i++) {
					capacity += modules[i].getPowerStorageCapacity();
				}
				// Totals are returned in thousands of the per-module units; integer division drops
				// the remainder, so 2999 reads as 2.
				return capacity / 1000;
			}
			return 0;
		}

		// Function:    getOverallWaterStorageCapacity
		// static
		public static int getOverallWaterStorageCapacity()
		{
			List<Module> modules = mModuleCategories[(int)Category.WaterStorage];
			if (modules != null) {
				int count = modules.Count;
				int capacity = 0;
				for (int i = 0; i < count; i++) {
					capacity += modules[i].getWaterStorageCapacity();
				}
				return capacity / 1000;
			}
			return 0;
		}	

		// Function:    getOverallPowerStorage
		// static
		public static int getOverallPowerStorage()
		{
			List<Module> modules = mModuleCategories[(int)Category.PowerStorage];
			if (modules != null) {
				int count = modules.Count;
				int storedPower = 0;
				for (int i = 0; i < count; i++) {
					storedPower += modules[i].getStoredPower();
				}
				// Uses the same thousands scale as the capacity, which keeps the storage
				// percentages in updatePowerStorage consistent.
				return storedPower / 1000;
			}
			return 0;
		}

		// Function:    getOverallWaterStorage
		// static
		public static int getOverallWaterStorage()
		{
			List<Module> modules = mModuleCategories[(int)Category.WaterStorage];
			if (modules != null) {
				int count = modules.Count;
				int storedWater = 0;
				for (int i = 0; i < count; i++) {
					storedWater += modules[i].getStoredWater();
				}
				return storedWater / 1000;
			}
			return 0;
		}		

		// Function:    getOverallPowerBalance
        // static
        //
        // Returns the balance of the overall power output from all modules.
        //
		public static int getOverallPowerBalance()
		{
			int count = mModules.Count;
			int powerGeneration = 0;
			for (int i = 0; i < count; i++) {
				powerGeneration += mModules[i].getPowerGeneration();
			}
			// Generation values are in thousandths, as the rounding in
			// calculateCurrentPowerGeneration shows. The division drops fractions.
			return powerGeneration / 1000;
		}

		// Function:    getOverallWaterBalance
		// static
		//
		// Returns the balance of the overall water output from all modules.
		//
		public static int getOverallWaterBalance()
		{
			int count = mModules.Count;
			int waterGeneration = 0;
			for (int i = 0; i < count; i++) {
				waterGeneration += mModules[i].getWaterGeneration();
			}
			return waterGeneration / 1000;
		}	

		// Function:    getOverallOxygenGeneration
		// static
        //
        // Tallys up the oxygen generation of all modules.
		public static int getOverallOxygenGeneration()
		{
			int count = mModules.Count;
			int oxygenGeneration = 0;
			for (int i = 0; i < count; i++) {
				oxygenGeneration += mModules[i].getOxygenGeneration();
			}
			return oxygenGeneration;
		}

		// Function:    anyVideoScreensPending
		public static bool anyVideoScreensPending()
		{
			return mPendingVideoScreens.Count > 0;
		}

		// Function:    checkPendingVideoScreens
		//
		// Renders text to a texture image and applies it to the video screen texture buffers for all 
		// pending video screens (modules whose model has a video screen).
		public static void checkPendingVideoScreens()
		{
			for (int i = 0; i < mPendingVideoScreens.Count; i++) {
				if (mPendingVideoScreens[i] != null) {
					GameObject videoScreen = mPendingVideoScreens[i].getGameObject();
					if (videoScreen != null) {
						Renderer screenRenderer = videoScreen.GetComponent<Renderer>();
						string targetMessage = Singleton<Colony>.getInstance().getName().ToUpper();
						string copyrightMessage = StringList.get("signpost_subtitle");
						Texture2D texture2D = TextToTextureRenderer.RenderTextToTexture(targetMessage, copyrightMessage, ResourceList.getInstance().PrefabSignpostTextScene);
						MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
						materialPropertyBlock.SetTexture(ShaderProperty.ScrollTex, texture2D);
						screenRenderer.SetPropertyBlock(materialPropertyBlock);
						mPendingVideoScreens[i].getModule().mTextures.add(texture2D);
					}
				}
			}
			// All screens are handled at once; screens without an object are simply dropped.
			mPendingVideoScreens.Clear();
		}		

		// Function:    getCountOfType
		// static
		//
		// Searches the modules collection counting how many of the given module type exist.
		//
		// Parameters:
		//      moduleType -- ModuleType instance
		public static int getCountOfType(ModuleType moduleType)
		{
			int count = mModules.Count;
			int typeCount = 0;
			for (int i = 0; i < count; i++) {
				if (mModules[i].getModuleType() == moduleType) {
					typeCount++;
				}
			}
			return typeCount;
		}

		// Function:    getOperationalCountOfType
		// static
		public static int getOperationalCountOfType(ModuleType moduleType)
		{
			int count = mModules.Count;
			int operationalCount = 0;
			for (int i = 0; i < count; i++) {
				if (mModules[i].getModuleType() == moduleType && mModules[i].isOperational()) {
					operationalCount++;
				}
			}
			return operationalCount;
		}

		// Function:    getBuiltCountOfType
		// static
		public static int getBuiltCountOfType(ModuleType moduleType)
		{
			int count = mModules.Count;
			int builtCount = 0;
			for (int i = 0; i < count; i++) {
				if (mModules[i].getModuleType() == moduleType && mModules[i].isBuilt()) {
					builtCount++;
				}
			}
			return builtCount;
		}	

		// Function:    getCategoryModules
		// static
		//
		// Returns a list of <Module> objects that match the provided category.
		//
		// Parameters:
		//     category - The category to match.
		//
		// Returns:
		//     A list of matching <Module> objects, or null if none was ever registered.
		//
		// See Also:
		//     <Category>
		public static List<Module> getCategoryModules(Module.Category category)
		{
			return mModuleCategories[(int)category];
		}	

		// Function:    getModuleCount
		// static
		//
		// A convenience (and cheaper than LINQ) accessor for the number of Modules in the game.
		public static int getModuleCount()
		{
			return mModules.Count;		
		}
    #endregion		
	
    #region Private
        // static
        private static List<Module> mModules = new List<Module>();

        // static
		private static List<Module>[] mModuleCategories = new List<Module>[7];

        // static
        private static List<VideoScreenData> mPendingVideoScreens = new List<VideoScreenData>();

		// mSizeIndex
        //
		// A size index between 0 and 4 indicating the relative size of the module.
		private int mSizeIndex;

		// mModuleType
        //
		// The type of this module (i.e. <ModuleTypeControlCenter>), which dictates certain behaviors.
		private ModuleType mModuleType;

		// mNavigationNodes
        //
		// List of navigation nodes that are created for a <Module> that serve as waypoints for nav mesh.
		private List<NavigationNode> mNavigationNodes;

		// mCurrentPowerGeneration
        //
		// The current level of power generated. This rises and falls based upon environmental factors.
		private int mCurrentPowerGeneration;

		// mCurrentWaterGeneration
        //
		// The current level of water generated. This rises and falls based upon environmental factors.
		private int mCurrentWaterGeneration;

		// mMeshes
        //
		// List of meshes used by this module.
		private ObjectList<Mesh> mMeshes = new ObjectList<Mesh>();

        // mRotating
        //
        // Indicates whether the module is rotating or not.
		private bool mRotating;

        // mTextures
        //
        // List of textures used by this module.
		private ObjectList<Texture2D> mTextures = new ObjectList<Texture2D>();

		// mLinkableModuleLines
        //
		// Lines drawn during placement from this <Module> to the modules it could be linked to.
		// It's set as a child of the module itself.
		private GameObject mLinkableModuleLines;

		// mActionRadius
        //
		// A game object representing a sphere of a certain color with a certain transparency and render queue 
		// that displays the <Module> action radius.
		private GameObject mActionRadius;

		// mResourceStorage
		// NOTE: Only used with storage <Modules>.
		private ResourceStorage mResourceStorage;

		// mBlinkingLights
        //
		// The array of <BlinkingLight> objects used to present a blinking effect on <Module>'s.
		private BlinkingLight[] mBlinkingLights;

		// mMobileRotation
        //
		// The saved local rotation of the <Module>'s mobile part.
		private Quaternion mMobileRotation;

		// mTargetMeteor
        //
		// The meteor currently targeted by the laser-based defense system.
		private GameObject mTargetMeteor;

		// mLaserLine
        //
		// A <LineRenderer> instance that draws the laser beam to the targeted meteor.
		private LineRenderer mLaserLine;

		// mLaserSoundId
        //
		// The id of the sound associated with the mLaserLine that plays in a loop.
		private int mLaserSoundId = -1;

		// mGatheredPower
        //
		// The power gathered for recharging the grid that has not been released yet.
		private float mGatheredPower;

		// mProductionProgressIndicator
        //
		// The <Indicator> that represents the current level of production progress.
		private Indicator mProductionProgressIndicator;

		// mPowerStorageIndicator
        //
		// The <Indicator> that represents the current level of stored power.
		private Indicator mPowerStorageIndicator;

		// mWaterStorageIndicator
        //
		// The <Indicator> that represents the current level of stored water.
		private Indicator mWaterStorageIndicator;

		// mResourceStorageIndicator
        //
		// The <Indicator> that represents the current level of stored resources.
		private Indicator mResourceStorageIndicator;

        // mRadioInterceptionChanceIndicator
        //
        // An <Indicator> showing the radio interception chance. Present for modules with a
        // radio interception chance.
		private Indicator mRadioInterceptionChanceIndicator;

        // mDisasterInterceptionChanceIndicator
        //
        // An <Indicator> showing the disaster interception chance. Present for modules with a
        // disaster interception chance and for lasers.
		private Indicator mDisasterInterceptionChanceIndicator;

        // mLaserChargeIndicator
        //
        // An <Indicator> representing the charge level of an anti-meteor laser.
		private Indicator mLaserChargeIndicator;

        // mModuleCamera
        //
        // A <GameObject> that represents the view of a camera attached to this <Module>, if
        // available.
		private GameObject mModuleCamera;

		// mAmbientSound
        //
		// The <SoundDefinition> used as the background sound of the <Module>, configured from
		// the type.
		private SoundDefinition mAmbientSound;

		// mAmbientSoundId
        //
		// The id associated with the mAmbientSound when it begins playing.
		private int mAmbientSoundId = -1;

		// mTurnSoundId
        //
		// The id associated with a mobile module's turn sound when it begins playing.
		private int mTurnSoundId = -1;

		// mReleaseSoundId
        //
		// The id associated with a resource release sound when it begins playing.
		private int mReleaseSoundId = -1;

		// mAnimation
		// The animation component of the module's model.
		private Animation mAnimation;

		// mAnimationNames
        //
		// The names of the model's animation clips. The first is played when an operator is
		// assigned, the second when the operator is removed.
		private string[] mAnimationNames;

		// mComponentLocations
        //
		// The <SimpleTransform> array that manages the positions and rotations of the 
		// module's component anchor points.
		private SimpleTransform[] mComponentLocations;
		
		// mHeight
        //
		// The height of the module from its base position on the floor to the max height
		// of a item on its model.
		private float mHeight;

		// mRepairRadius (float)
		//
		// The distance the module has to be within to be considered repairable.
		private float mRepairRadius;
    #endregion		
	}
}
