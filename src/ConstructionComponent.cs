/*
 * Represents one component placed inside a construction and keeps a static registry of every live
 * component, plus a lookup from its root GameObject, which the static search methods scan.
 * Creation always goes constructor → init or deserialize → postInit: the constructor registers the
 * component and parents its root object, init or deserialize sets the type and state, and postInit
 * builds the Unity model. onPlaced swaps in a per-instance under-construction material, and
 * onBuilt rebuilds the model, adds description items and indicators, and notifies the parent. Once
 * built, update and tick drive production, condition, sparks, sound, colour fading, remote
 * operation and surveyance. destroy unregisters the component and releases the modules and
 * constructions it had claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Component placed in a construction
	public class ConstructionComponent : Buildable
	{
		#region Static

		/// <summary>Flags tested with hasFlag, which a component answers from its ComponentType.</summary>
		public static class Flags { public const int Wall = ComponentType.FlagWallComponent; }

		/// <summary>
		/// Every component from construction until destroy, in creation order. Every static search
		/// scans this list, so first-match searches such as findOperational return the earliest
		/// created match. clear empties it without destroying anything.
		/// </summary>
		private static List<ConstructionComponent> mComponents = new List<ConstructionComponent>();
		/// <summary>
		/// Maps each component's root GameObject, not its model children, to the component so
		/// find(GameObject) can resolve it. Entries are added in the constructor and removed in
		/// destroy.
		/// </summary>
		private static Dictionary<GameObject, ConstructionComponent> mComponentDictionary = new Dictionary<GameObject, ConstructionComponent>();

		/// <summary>
		/// Builds a fresh component of a given type. The constructor registers it, init sets the
		/// type, container, condition and id, and postInit creates the model. Unlike the XML
		/// overload, it calls neither onPlaced nor onBuilt.
		/// </summary>
		public static ConstructionComponent create( Construction construction, ComponentType componentType )
		{
			ConstructionComponent component = new ConstructionComponent( construction );
			component.init( componentType );
			component.postInit();

			return component;
		}

		/// <summary>
		/// Restores a saved component. deserialize must run before postInit because postInit reads
		/// mComponentType to name the object and build the model. A built component gets onPlaced
		/// and then onBuilt. onBuilt recreates the model, so the construction material set by
		/// onPlaced is destroyed again and the normal materials return.
		/// </summary>
		public static ConstructionComponent create( Construction construction, System.Xml.XmlNode node )
		{
			ConstructionComponent component = new ConstructionComponent( construction );
			component.deserialize( node );
			component.postInit();
			if ( component.mState == BuildableState.Built )
			{
				component.onPlaced();
				component.onBuilt();
			}
			else
			{
				component.onPlaced();
			}

			return component;
		}

		#endregion

		/// <summary>
		/// Creates only the empty root object, parented to the construction's object, and registers
		/// it in both static collections. No model exists until postInit. The condition indicator
		/// starts at Indicator.InvalidValue, which init replaces only for maintained types.
		/// </summary>
		private ConstructionComponent( Construction construction )
		{
			mParentConstruction = construction;

			mObject = new GameObject();
			mObject.transform.parent = mParentConstruction.getGameObject().transform;
			mComponentDictionary.Add( mObject, this );
			mComponents.Add( this );

			mProductionProgress = new Indicator( StringList.get( "production_progress" ), ResourceList.StaticIcons.Build, IndicatorType.Progress );
			mConditionIndicator = new Indicator( StringList.get( "condition" ), ResourceList.StaticIcons.Condition, IndicatorType.Condition, Indicator.InvalidValue );
		}

		/// <summary>
		/// Only types with embedded resources get a container. Others leave mResourceContainer
		/// null, which is why most resource methods check it first. Loaded components skip this
		/// method and take their id and condition from the save instead.
		/// </summary>
		private void init( ComponentType componentType )
		{
			mComponentType = componentType;
			if ( componentType.getEmbeddedResourceCount() > 0 )
			{
				mResourceContainer = new ResourceContainer( componentType.getEmbeddedResourceCount(), this );
			}

			if ( mComponentType.requiresMaintenance() )
			{
				// Maintained types start at full condition; the others keep an invalid one.
				mConditionIndicator.setValue( 1 );
			}

			mId = Singleton<IdGenerator>.getInstance().generate();
		}

		/// <summary>
		/// Runs from postInit and again from onBuilt. Each time it destroys the tracked material
		/// instances and the previous model, then instantiates a new one. SetParent with false
		/// keeps the model's local transform relative to the root.
		/// </summary>
		private void createModel()
		{
			mMaterials.destroyAll();

			if ( mModel != null )
			{
				UnityEngine.Object.Destroy( mModel );
			}
			mModel = mComponentType.createModel();
			mModel.transform.SetParent( mObject.transform, false );
			mModel.name = "Component Model";
			mModel.disablePhysics();

			// The generated anchor is tagged and parented to the model before the tagged lookups
			// below run, so it shows up in mAnchorPoints.
			if ( mComponentType.hasFlag( ComponentType.FlagAutoAnchor ) ) // Generate Anchor Point
			{
				generateAnchorPoint();
			}

			// These cached lists are refreshed on every rebuild. The interaction, resource and
			// particle point helpers index into them.
			mMeshFilters = mModel.GetComponentsInChildren<MeshFilter>();
			mAnimation = mModel.GetComponent<Animation>();
			mAnchorPoints = mModel.findTaggedObjects( "AnchorPoint" );
			mTransitionPoints = mModel.findTaggedObjects( "TransitionPoint" );
			mResourcePoints = mModel.findTaggedObjects( "ResourcePoint" );
			mParticlePoints = mModel.findTaggedObjects( "ParticlePoint" );
			mTree = mModel.findTaggedObject( "Tree" );
		}

		/// <summary>
		/// Names the root after the type and builds the model. It logs warnings when the model's
		/// animation settings differ from what the code expects.
		/// </summary>
		private void postInit()
		{
			mObject.name = "Component (" + mComponentType.getName() + ")";

			createModel();

			Animation animation = mModel.GetComponent<Animation>();
			if ( animation != null )
			{
				if ( animation.playAutomatically )
				{
					Debug.LogWarning( "Component " + getName() + " is tagged as Play Automatically" );
				}
				if ( animation.cullingType != AnimationCullingType.BasedOnRenderers )
				{
					Debug.LogWarning( "Component " + getName() + " animation culling is not Based On Renderers" );
				}
			}

			// The oxygen item is created only if generation is non-zero right now.
			// getOxygenGeneration halves tree output at night with integer division, so a tree
			// with base output 1 placed at night gives 0 and gets no item.
			int oxygenGeneration = getOxygenGeneration();
			if ( oxygenGeneration != 0 )
			{
				mOxygenGenerationItem = new DescriptionItem();
				mDescriptionItems.add( mOxygenGenerationItem );

				updateOxygenDescription();
			}

			mSound = SoundList.getInstance().getComponentSound( mComponentType );
		}

		/// <summary>
		/// Places an anchor just outside the component, based on its position in the construction's
		/// local space at the moment createModel runs. The anchor is regenerated on every rebuild.
		/// </summary>
		private void generateAnchorPoint()
		{
			Vector3 normalizedPosition = mParentConstruction.getTransform().InverseTransformPoint( getPosition() );

			float cellSize = 1.0f;
			float anchorOffset = 0.25f;
			float offset = cellSize + anchorOffset;
			GameObject anchorObject = new GameObject();
			anchorObject.name = "Auto Generated Anchor";
			Vector3 anchorPosition;
			// Close to the centre line in x: the anchor sits on the x axis on the opposite side. A
			// local x of 1.5 gives (-1.25, 0, 0). Mathf.Sign(0) is 1, so x = 0 also gives -1.25.
			if ( Mathf.Abs( normalizedPosition.x ) < cellSize * 2 )
			{
				anchorPosition = new Vector3( -Mathf.Sign( normalizedPosition.x ) * offset, 0, 0 );
			}
			else if ( Mathf.Abs( normalizedPosition.z ) < cellSize * 2 )
			{
				anchorPosition = new Vector3( 0, 0, -Mathf.Sign( normalizedPosition.z ) * offset );
			}
			else
			{
				// Far from both axes: the anchor goes diagonally at (±1.25, 0, ±1.25), matching
				// the signs of x and z.
				anchorPosition = new Vector3( Mathf.Sign( normalizedPosition.x ) * offset, 0, Mathf.Sign( normalizedPosition.z ) * offset );
			}

			anchorObject.tag = "AnchorPoint";
			// The anchor has no parent yet, so this value becomes its local position after
			// SetParent with false. Its forward is set to point back toward the model origin.
			anchorObject.transform.position = anchorPosition;
			anchorObject.transform.forward = -anchorPosition.normalized;
			anchorObject.transform.SetParent( mModel.transform, false );
		}

		/// <summary>
		/// Writes the build ratio to the first material's Progress property before base.updateBuild
		/// advances it, so the shader shows the ratio from before this step.
		/// </summary>
		public override bool updateBuild( float timeStep )
		{
			Material material = mModel.getFirstMaterial();
			material.SetFloat( ShaderProperty.Progress, mBuildProgress.getRatio() );

			return base.updateBuild( timeStep );
		}

		public override float getOutlineWidth()
		{
			return 0.25f;
		}

		/// <summary>
		/// Returns the resource types a carrier should bring right now. For storage types, that is
		/// the full stored list while any space is left, otherwise null.
		/// </summary>
		public List<ResourceType> getNeededResources()
		{
			if ( mComponentType.getStoredResources() != null ) // Storage type of component, if any
			{
				if ( mResourceContainer.isSpaceAvailable() )
				{
					return mComponentType.getStoredResources();
				}
				else
				{
					return null;
				}
			}

			List<ResourceType> resourceConsumption = mComponentType.getResourceConsumption();
			if ( resourceConsumption != null && mResourceContainer != null && mResourceContainer.isSpaceAvailable() )
			{
				// With several consumed types and no alternative-consumption flag, one of each
				// type is held. Only absent types are returned: consuming [A, B] while holding A
				// gives [B]. Holding both gives an empty list, not null.
				if ( resourceConsumption.Count > 1 && !mComponentType.hasFlag( ComponentType.FlagAlternativeConsumption ) ) // Hold one type
				{
					List<ResourceType> neededResources = new List<ResourceType>();
					for ( int i = 0; i < resourceConsumption.Count; ++i )
					{
						ResourceType resourceType = resourceConsumption[i];
						if ( mResourceContainer.findResource( resourceType ) == null )
						{
							neededResources.Add( resourceType );
						}
					}

					return neededResources;
				}
				else
				{
					return resourceConsumption;
				}
			}

			return null;
		}

		/// <summary>
		/// Like getNeededResources, but counts characters already heading here. With 2 free slots
		/// and 2 potential users, the result is null. The multi-type branch also skips types
		/// another targeter is delivering, and returns null instead of an empty list when nothing
		/// is needed.
		/// </summary>
		public List<ResourceType> getPredictedNeededResources( Character character )
		{
			if ( mComponentType.getStoredResources() != null ) // Storage type of component, if any
			{
				if ( getPotentialUserCount( character ) < mResourceContainer.getSpaceLeft() )
				{
					return mComponentType.getStoredResources();
				}
				else
				{
					return null;
				}
			}

			List<ResourceType> resourceConsumption = mComponentType.getResourceConsumption();
			if ( resourceConsumption != null && mResourceContainer != null && mResourceContainer.isSpaceAvailable() )
			{
				if ( resourceConsumption.Count > 1 && !mComponentType.hasFlag( ComponentType.FlagAlternativeConsumption ) ) // Hold one type
				{
					if ( getPotentialUserCount( character ) < mResourceContainer.getSpaceLeft() )
					{
						List<ResourceType> neededResources = null;
						for ( int i = 0; i < resourceConsumption.Count; ++i )
						{
							ResourceType resourceType = resourceConsumption[i];
							if ( mResourceContainer.findResource( resourceType ) == null && !anyTargetersDeliveringResource( resourceType, character ) )
							{
								if ( neededResources == null )
								{
									neededResources = new List<ResourceType>();
								}
								neededResources.Add( resourceType );
							}
						}

						return neededResources;
					}
				}
				else
				{
					if ( getPotentialUserCount( character ) < mResourceContainer.getSpaceLeft() )
					{
						return resourceConsumption;
					}
					else
					{
						return null;
					}
				}
			}

			return null;
		}

		public bool contains( ResourceType resourceType )
		{
			if ( mResourceContainer != null )
			{
				return mResourceContainer.contains( resourceType );
			}
			return false;
		}

		/// <summary>
		/// Returns null when there is no container.
		/// </summary>
		public Resource extractResource( ResourceType resourceType )
		{
			if ( mResourceContainer != null )
			{
				Resource resource = mResourceContainer.extract( resourceType );

				return resource;
			}
			return null;
		}

		/// <summary>
		/// Hides the container until the component is built. Internal methods use
		/// mResourceContainer directly and are not affected.
		/// </summary>
		public override ResourceContainer getResourceContainer()
		{
			if ( isBuilt() )
			{
				return mResourceContainer;
			}

			return null;
		}

		public override Vector3 getPosition()
		{
			return mObject.transform.position;
		}

		/// <summary>
		/// Yaw relative to the parent construction, since it reads localRotation.
		/// </summary>
		public float getRotation()
		{
			return mObject.transform.localRotation.eulerAngles.y;
		}

		public override Texture2D getIcon()
		{
			return mComponentType.getIcon();
		}

		public override string getName()
		{
			return mComponentType.getName();
		}

		public override Location getLocation()
		{
			return mParentConstruction.getLocation();
		}

		/// <summary>
		/// The extra debug lines cover the first eight CharacterIndicator values, cast from 0–7,
		/// plus the type's timing values. Zero or negative values are omitted.
		/// </summary>
		public override string getDescription()
		{
			string description = base.getDescription();

			if ( Singleton<DebugManager>.getInstance().showExtraDescriptionInfo() )
			{
				for ( int i = 0; i < 8; ++i )
				{
					CharacterIndicator characterIndicator = (CharacterIndicator)i;

					float recoveryTime = mComponentType.getStatusRecoveryTime( characterIndicator );
					if ( recoveryTime > 0 )
					{
						description += characterIndicator + " recovery: " + recoveryTime + "s\n";
					}
				}

				float maxUsageTime = mComponentType.getMaxUsageTime();
				if ( maxUsageTime > 0 )
				{
					description += "Max usage time: " + maxUsageTime + "s\n";
				}

				float usageCooldown = mComponentType.getUsageCooldown();
				if ( usageCooldown > 0 )
				{
					description += "Usage cooldown: " + usageCooldown + "s\n";
				}

				if ( mUsageTime > 0 )
				{
					description += "Usage time: " + mUsageTime.ToString( "n2" ) + "s\n";
				}

				float conditionDecayTime = mComponentType.getConditionDecayTime();
				if ( conditionDecayTime > 0 )
				{
					description += "Condition decay time: " + conditionDecayTime.ToString() + "s\n";
				}

				float productionPeriod = mComponentType.getResourceProductionPeriod();
				if ( productionPeriod > 0 )
				{
					description += "Production period: " + productionPeriod.ToString( "n2" ) + "s\n";
				}
			}

			return description;
		}

		public override GameObject getGameObject()
		{
			return mObject;
		}

		public override GameObject getSelectionModel()
		{
			return mModel;
		}

		/// <summary>
		/// Takes the tallest mesh's full bounds height plus 0.5, with a minimum of 1. Extents of
		/// 0.4 give 1.3, and 0.2 gives 0.9, which is raised to 1. It uses sharedMesh bounds, so
		/// model scale is ignored.
		/// </summary>
		public override float getHeight()
		{
			if ( mMeshFilters != null )
			{
				float height = 1.0f;
				for ( int i = 0; i < mMeshFilters.Length; ++i )
				{
					height = Mathf.Max( mMeshFilters[ i ].sharedMesh.bounds.extents.y * 2 + 0.5f, height );
				}

				return height;
			}

			return 1.0f;
		}

		/// <summary>
		/// The order of checks matters. A relaxing component is reported as LeisureComponent even
		/// if its type name contains Pad or Table. Pad types other than MedicinalPad map to
		/// VegetablePad, and everything else falls back to the type's class name.
		/// </summary>
		public override string getHelpId()
		{
			if ( hasFlag( ComponentType.FlagRelaxing ) ) // Leisure
			{
				return "LeisureComponent";
			}
			else if ( mComponentType.GetType().Name.Contains( "Pad" ) && mComponentType != TypeList<ComponentType, ComponentTypeList>.find<MedicinalPad>() )
			{
				return "VegetablePad";
			}
			else if ( mComponentType.GetType().Name.Contains( "Table" ) )
			{
				return "Table";
			}

			return mComponentType.GetType().Name;
		}

		public override float getRadius()
		{
			return mComponentType.getRadius();
		}

		public override void serialize( System.Xml.XmlNode parent, string name )
		{
			base.serialize( parent, name );

			// Assumes base.serialize appended this component's element as the parent's last child.
			// Position is saved in world space and orientation in local space.
			System.Xml.XmlNode node = parent.LastChild;

			Serialization.serializeInt( node, "id", mId );
			Serialization.serializeString( node, "component-type", mComponentType.GetType().Name );
			Serialization.serializeVector3( node, "position", mObject.transform.position );
			Serialization.serializeQuaternion( node, "orientation", mObject.transform.localRotation );
			Serialization.serializeFloat( node, "condition", mConditionIndicator.getValue() );
			Serialization.serializeFloat( node, "production-progress", mProductionProgress.getValue() );
			Serialization.serializeFloat( node, "time", mTime );
			Serialization.serializeBool( node, "enabled", mEnabled );
			Serialization.serializeInt( node, "produced-item-index", mProducedItemIndex );

			if ( mResourceContainer != null )
			{
				mResourceContainer.serialize( node, "resource-container" );
			}
		}

		/// <summary>
		/// The type is resolved by its class name, which is what serialize writes. "time" may be
		/// absent, in which case mTime keeps its default of 0.
		/// </summary>
		public override void deserialize( System.Xml.XmlNode node )
		{
			base.deserialize( node );

			mId = Serialization.deserializeId( node[ "id" ] );
			mComponentType = TypeList<ComponentType, ComponentTypeList>.find( Serialization.deserializeString( node[ "component-type" ] ) );
			mObject.transform.position = Serialization.deserializeVector3( node[ "position" ] );
			mObject.transform.localRotation = Serialization.deserializeQuaternion( node[ "orientation" ] );
			mConditionIndicator.setValue( Serialization.deserializeFloat( node[ "condition" ] ) );
			mProductionProgress.setValue( Serialization.deserializeFloat( node[ "production-progress" ] ) );
			mProducedItemIndex = Serialization.deserializeInt( node[ "produced-item-index" ] );
			if ( node[ "time" ] != null )
			{
				mTime = Serialization.deserializeFloat( node[ "time" ] );
			}
			mEnabled = Serialization.deserializeBool( node[ "enabled" ] );

			System.Xml.XmlNode resourceContainerNode = node[ "resource-container" ];
			// A container is rebuilt only when the save holds a resource-container node. Otherwise
			// mResourceContainer stays null, even for types with embedded resources.
			if ( resourceContainerNode != null )
			{
				mResourceContainer = new ResourceContainer( this );
				mResourceContainer.deserialize( resourceContainerNode );
			}
		}

		/// <summary>
		/// Each component gets its own copy of the under-construction material, so the Progress
		/// value written by updateBuild affects only this model. The copy keeps the model's
		/// original texture and is tracked in mMaterials, so createModel or destroy release it.
		/// </summary>
		public override void onPlaced()
		{
			Material material = UnityEngine.Object.Instantiate<Material>( ResourceList.getInstance().Materials.ComponentUnderConstruction );
			material.mainTexture = mModel.getFirstMaterial().mainTexture;
			mModel.setMaterialRecursive( material );
			mMaterials.add( material );

			base.onPlaced();
		}

		/// <summary>
		/// Without immediate, only the target changes and updateTargetColor fades toward it over
		/// later updates. With immediate, both colours are set and applied at once, with a
		/// different second argument depending on isBuilt.
		/// </summary>
		public override void setColor( Color color, bool immediate = false )
		{
			mTargetColor = color;

			if ( immediate )
			{
				mColor = color;
				mModel.setColorRecursive( color, isBuilt() ? 32768 : -1 );
			}
		}

		public Color calculateColor()
		{
			return isOperational() ? ColorNormal : ColorPowerOff;
		}

		/// <summary>
		/// base.onBuilt runs first, then the model is rebuilt to drop the construction material,
		/// and the object is moved to the components layer.
		/// </summary>
		public override void onBuilt()
		{
			base.onBuilt();

			createModel();
			mObject.setLayerRecursive( Constants.LayerComponents );

			// A negative generation value means consumption, so the item shows the negated amount.
			// The same applies to water below.
			int consumedPower = mComponentType.getPowerGeneration();
			if ( consumedPower < 0 )
			{
				mPowerGenerationItem = new DescriptionItem( Util.gridResourceToString( -consumedPower ), ResourceList.StaticIcons.PowerConsumption, StringList.get( "tooltip_power_consumption", Util.powerToString( -consumedPower ) ) );
				mDescriptionItems.add( mPowerGenerationItem );
			}
			int consumedWater = mComponentType.getWaterGeneration();
			if ( consumedWater < 0 )
			{
				mWaterGenerationItem = new DescriptionItem( Util.gridResourceToString( -consumedWater ), ResourceList.StaticIcons.WaterConsumption, StringList.get( "tooltip_water_consumption" ) + ": " + Util.gridResourceToString( -consumedWater ) );
				mDescriptionItems.add( mWaterGenerationItem );
			}

			Specialization specialization = mComponentType.getOperatorSpecialization();
			if ( specialization != null && mComponentType.getProduction() == null ) // Don't show operator if it's a production type
			{
				mDescriptionItems.add( new DescriptionItem( string.Empty, specialization.getIcon(), StringList.get( "tooltip_operator" ) + " " + specialization.getName() ) );
			}

			if ( hasFlag( ComponentType.FlagSlowProduction ) ) // Slow production
			{
				mDescriptionItems.add( new DescriptionItem( string.Empty, ResourceList.StaticIcons.SlowProduction, StringList.get( "tooltip_slow_production" ) ) );
			}
			if ( hasFlag( ComponentType.FlagFastProduction ) ) // Fast production
			{
				mDescriptionItems.add( new DescriptionItem( string.Empty, ResourceList.StaticIcons.FastProduction, StringList.get( "tooltip_fast_production" ) ) );
			}

			if ( hasFlag( ComponentType.FlagRelaxing ) ) // Leisure
			{
				mDescriptionItems.add( DescriptionItem.Relaxing );
			}

			// The parent is notified only after the description items are set up.
			mParentConstruction.onComponentBuilt();

			if ( mComponentType.isProducer() )
			{
				// Progress is reset to 0 only when invalid, so progress restored by deserialize is
				// kept.
				if ( !mProductionProgress.isValidValue() )
				{
					mProductionProgress.setValue( 0 );
				}

				List<ProductionItem> productions = mComponentType.getProduction();
				if ( productions != null )
				{
					mProductionProgress.setIcon( productions[ 0 ].getIcon() );
				}
			}

			// Indicators are added only here, so a component that is not yet built shows none.
			mIndicators.Add( mConditionIndicator );
			mIndicators.Add( mProductionProgress );
		}

		public Construction getParentConstruction()
		{
			return mParentConstruction;
		}

		/// <summary>
		/// Runs tree growth, production, sparks and colour fading. tick handles the built-only
		/// state updates.
		/// </summary>
		public void update( float timeStep )
		{
			updateTree( timeStep );
			updateProduction( timeStep );
			updateSparks();
			updateTargetColor( timeStep );
		}

		/// <summary>
		/// mTime is saved with the component and only advances once built.
		/// </summary>
		private void updateTree( float timeStep )
		{
			if ( isBuilt() )
			{
				mTime += timeStep;
				if ( mTree != null && mTime < 120 )
				{
					// The tree grows linearly from 0 to full size over 120 seconds: at mTime 30
					// its scale is 0.25. After that the last scale written, just under 1, stays.
					mTree.transform.localScale = Vector3.one * mTime / 120.0f;
				}
			}
		}

		public override void tick( float timeStep )
		{
			base.tick( timeStep );

			if ( isBuilt() )
			{
				updateCondition( timeStep );
				updateWarnings();
				updateDescriptionItems();
				updateOxygenDescription();
				updateAnimation();
				updateRemoteOperation();
				updateSurveyance();
				updateSound();
			}
		}

		/// <summary>
		/// The text shows the absolute amount. The icon and tooltip pick generation for positive
		/// values and consumption for zero or negative ones.
		/// </summary>
		private void updateOxygenDescription()
		{
			if ( mOxygenGenerationItem != null )
			{
				int oxygenGeneration = getOxygenGeneration();
				mOxygenGenerationItem.setText( Mathf.Abs( oxygenGeneration ).ToString() );
				mOxygenGenerationItem.setIcon( oxygenGeneration > 0 ? ResourceList.StaticIcons.OxygenGeneration : ResourceList.StaticIcons.OxygenConsumption );
				string tooltipKey = oxygenGeneration > 0 ? "tooltip_oxygen_generation" : "tooltip_oxygen_consumption";
				mOxygenGenerationItem.setTooltip( StringList.get( tooltipKey, Mathf.Abs( oxygenGeneration ) ) );
			}
		}

		/// <summary>
		/// The model animation plays while anyone interacts with the component and stops when
		/// nobody does.
		/// </summary>
		private void updateAnimation()
		{
			if ( anyInteractions() && mModel != null )
			{
				if ( mAnimation != null && !mAnimation.isPlaying )
				{
					mAnimation.Play();
				}
			}
			else if ( mAnimation != null && mAnimation.isPlaying )
			{
				mAnimation.Stop();
			}
		}

		/// <summary>
		/// Needs at least two tagged particle points: index 1 is the casting point and index 0 is
		/// the hit point. The particle system is created the first time it is needed and stopped
		/// and released when the component is idle or not operational.
		/// </summary>
		private void updateSparks()
		{
			if ( hasFlag( ComponentType.FlagSparks ) ) // Sparks
			{
				if ( isOperational() && anyInteractions() )
				{
					Transform castingPoint = mParticlePoints[ 1 ].transform;
					Transform hitPoint = mParticlePoints[ 0 ].transform;
					if ( mSparks == null )
					{
						mSparks = Singleton<ParticleManager>.getInstance().create( ResourceList.getInstance().Particles.SparksSmall );
						GameObject sparksGameObject = mSparks.getGameObject();
						sparksGameObject.transform.SetParent( castingPoint, false );
						sparksGameObject.transform.position = castingPoint.position;
						sparksGameObject.transform.rotation = castingPoint.rotation;
						// Resets the same mTime counter that updateTree advances and serialize
						// saves.
						mTime = 0;
					}

					// The hit point's x scale serves as the spark range. Squared distance is
					// compared with the squared range: with scale 0.5 and points 0.4 apart, 0.16 <
					// 0.25, so sparks emit.
					float maxDistance = hitPoint.localScale.x;
					float distance = ( castingPoint.position - hitPoint.position ).sqrMagnitude;
					if ( distance < maxDistance * maxDistance )
					{
						mSparks.setEmissionEnabled( true );
						playSparksSound();
					}
					else
					{
						mSparks.setEmissionEnabled( false );
						stopSparksSound();
					}
				}
				else
				{
					if ( mSparks != null )
					{
						Singleton<ParticleManager>.getInstance().stop( mSparks );
						mSparks = null;
					}
					stopSparksSound();
				}
			}
		}

		/// <summary>
		/// An id of -1 means no loop is playing. It starts only if the camera is in range and no
		/// loop is already running.
		/// </summary>
		private void playSparksSound()
		{
			SoundDefinition sound = SoundList.getInstance().Sparks;
			if ( CameraManager.getInstance().isSoundInRange( sound, getPosition() ) && mSparksSoundId == -1 )
			{
				mSparksSoundId = Singleton<AudioPlayer>.getInstance().playLoop( sound, this );
			}
		}

		private void stopSparksSound()
		{
			if ( mSparksSoundId != -1 )
			{
				Singleton<AudioPlayer>.getInstance().stopSound( mSparksSoundId );
				mSparksSoundId = -1;
			}
		}

		/// <summary>
		/// Each RGB channel moves by timeStep × 2 toward its target and snaps once all three are
		/// within twice that step. With timeStep 0.1, red going from 1 to 0.5 becomes 0.8; 0.3 is
		/// within 0.4, so it snaps to 0.5.
		/// </summary>
		private void updateTargetColor( float timeStep )
		{
			if ( mColor != mTargetColor )
			{
				Vector3 colorVector = new Vector3( Mathf.Sign( mTargetColor.r - mColor.r ), Mathf.Sign( mTargetColor.g - mColor.g ), Mathf.Sign( mTargetColor.b - mColor.b ) );
				const float colorSpeed = 2.0f;
				float colorDelta = timeStep * colorSpeed;
				mColor.r += colorVector.x * colorDelta;
				mColor.g += colorVector.y * colorDelta;
				mColor.b += colorVector.z * colorDelta;
				float colorThreshold = colorDelta * 2.0f;
				if ( Mathf.Abs( mColor.r - mTargetColor.r ) <= colorThreshold && Mathf.Abs( mColor.g - mTargetColor.g ) <= colorThreshold && Mathf.Abs( mColor.b - mTargetColor.b ) <= colorThreshold )
				{
					mColor = mTargetColor;
				}
				mModel.setColorRecursive( mColor, 32768 );
			}
		}

		/// <summary>
		/// While the component is in use, it claims one unoperated module of the operated type and
		/// registers itself as that module's operator. It releases the module when nobody is
		/// interacting.
		/// </summary>
		private void updateRemoteOperation()
		{
			ModuleType operatedModuleType = mComponentType.getOperatedModuleType();
			if ( operatedModuleType != null )
			{
				if ( anyInteractions() )
				{
					if ( mRemoteModule == null )
					{
						mRemoteModule = Module.findUnoperated( operatedModuleType );
						if ( mRemoteModule != null )
						{
							mRemoteModule.setOperatorComponent( this );
						}
					}
				}
				else if ( mRemoteModule != null )
				{
					mRemoteModule.setOperatorComponent( null );
					mRemoteModule = null;
				}
			}
		}

		/// <summary>
		/// While operational and in use, the component claims unsurveyed constructions up to the
		/// type's count, stopping early when none remain. Otherwise it releases every construction
		/// it holds and clears the list.
		/// </summary>
		private void updateSurveyance()
		{
			int surveyedConstructionCount = mComponentType.getSurveyedConstructionCount();
			if ( surveyedConstructionCount > 0 && isOperational() && anyInteractions() )
			{
				if ( mSurveyedConstructions == null )
				{
					mSurveyedConstructions = new List<Construction>();
				}
				while ( mSurveyedConstructions.Count < surveyedConstructionCount )
				{
					Construction unsurveyedConstruction = Construction.findUnsurveyed();
					if ( unsurveyedConstruction != null )
					{
						mSurveyedConstructions.Add( unsurveyedConstruction );
						unsurveyedConstruction.setSurveyorComponent( this );
					}
					else
					{
						break;
					}
				}
			}
			else if ( mSurveyedConstructions != null )
			{
				int claimedCount = mSurveyedConstructions.Count;
				for ( int i = 0; i < claimedCount; ++i )
				{
					mSurveyedConstructions[ i ].setSurveyorComponent( null );
				}
				mSurveyedConstructions.Clear();
			}
		}

		/// <summary>
		/// Lets a surveyed construction drop itself from this component's list. The list must
		/// already exist.
		/// </summary>
		public void removeSurveyedModule( Construction construction )
		{
			mSurveyedConstructions.Remove( construction );
		}

		/// <summary>
		/// Drops the module link without calling setOperatorComponent on the module.
		/// </summary>
		public void clearRemoteModule()
		{
			mRemoteModule = null;
		}

		/// <summary>
		/// Types without consumption can always produce.
		/// </summary>
		public bool canProduce()
		{
			List<ResourceType> resourceConsumption = mComponentType.getResourceConsumption();
			if ( resourceConsumption != null )
			{
				// Alternative consumption: the total of all consumed types must reach the hold
				// count, capped at the number of resources held but never below 1. With a hold
				// count of 3 and 2 consumed resources stored, the cap is 2, so it returns true. An
				// empty container needs 1 and fails.
				if ( mComponentType.hasFlag( ComponentType.FlagAlternativeConsumption ) ) // Hold one type
				{
					int holdCount = mComponentType.getHoldResourceCount();
					if ( holdCount > mResourceContainer.getResourceCount() )
					{
						holdCount = Mathf.Max( mResourceContainer.getResourceCount(), 1 );
					}

					int resourceCount = 0;
					int resourceConsumptionCount = resourceConsumption.Count;
					for ( int i = 0; i < resourceConsumptionCount; ++i )
					{
						ResourceType resourceType = resourceConsumption[ i ];
						resourceCount += mResourceContainer.getCountOf( resourceType );
						if ( resourceCount >= holdCount )
						{
							return true;
						}
					}

					return false;
				}
				else
				{
					// Otherwise every consumed type must be present at least once.
					int resourceConsumptionCount = resourceConsumption.Count;
					for ( int i = 0; i < resourceConsumptionCount; ++i )
					{
						ResourceType resourceType = resourceConsumption[ i ];
						if ( !mResourceContainer.contains( resourceType ) )
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns 0 when there is no container.
		/// </summary>
		public int getSpaceLeft()
		{
			if ( mResourceContainer != null )
			{
				return mResourceContainer.getSpaceLeft();
			}

			return 0;
		}

		public override List<CharacterAnimation> getUsageAnimations()
		{
			List<CharacterAnimation> animations = mComponentType.getUsageAnimations();
			if ( animations != null )
			{
				return animations;
			}
			return base.getUsageAnimations();
		}

		/// <summary>
		/// Checks only the first production item.
		/// </summary>
		public bool canProduceResource( ResourceType resourceType )
		{
			List<ProductionItem> production = mComponentType.getProduction();
			if ( production != null && production[ 0 ].getResourceType() == resourceType )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Production advances only when the parent is enabled, condition is not extremely low, the
		/// type produces, the component is operational and canProduce holds.
		/// </summary>
		private void updateProduction( float timeStep )
		{
			if ( mParentConstruction.isEnabled() && !mConditionIndicator.isExtremelyLow() && mComponentType.isProducer() && isOperational() && canProduce() )
			{
				// Components with ComponentType.FlagRequiresOperator only progress while someone is interacting; others run on
				// their own.
				if ( !mComponentType.hasFlag( ComponentType.FlagRequiresOperator ) || anyInteractions() ) // Operator type
				{
					// The base rate is 1, scaled by the first interacting character's work speed
					// and halved at low condition. With a 60 s period, speed 1, normal condition
					// and a timeStep of 0.5, each call adds 0.5/60, so about 120 calls finish one
					// item. At low condition it takes 240.
					float deltaTime = 1.0f;
					if ( anyInteractions() )
					{
						deltaTime *= mInteractions[ 0 ].getCharacter().getWorkSpeed();
					}

					if ( mConditionIndicator.isLow() )
					{
						deltaTime *= 0.5f;
					}

					float productionPeriod = mComponentType.getResourceProductionPeriod();
					if ( mProductionProgress.increase( deltaTime * timeStep / productionPeriod ) )
					{
						completeProduction();
					}
				}
			}
		}

		/// <summary>
		/// Starts at the index returned by getHighestCountResourceIndex and wraps around. With 3
		/// types starting at 2, the order is 2, 0, 1. Alternative consumption removes one resource
		/// and stops; otherwise one of each present type is removed.
		/// </summary>
		private void consumeResources( List<ResourceType> resourceConsumption )
		{
			if ( resourceConsumption != null )
			{
				int startPosition = Resource.getHighestCountResourceIndex( resourceConsumption );
				for ( int i = 0; i < resourceConsumption.Count; ++i )
				{
					ResourceType resourceType = resourceConsumption[ ( i + startPosition ) % resourceConsumption.Count ];
					if ( mResourceContainer.contains( resourceType ) )
					{
						Resource resource = mResourceContainer.remove( resourceType );
						if ( resource != null )
						{
							resource.destroy();
						}

						if ( mComponentType.hasFlag( ComponentType.FlagAlternativeConsumption ) ) // Hold one
						{
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes one resource per ingredient. The same usedSubtypes list is passed to every
		/// remove call within this recipe.
		/// </summary>
		private void consumeResources( Recipe recipee )
		{
			ResourceSubtype[] ingredients = recipee.getIngredients();
			int ingredientCount = ingredients.Length;
			List<ResourceSubtype> usedSubtypes = new List<ResourceSubtype>();
			for ( int i = 0; i < ingredientCount; ++i )
			{
				Resource resource = mResourceContainer.remove( ingredients[ i ], usedSubtypes );
				if ( resource != null )
				{
					resource.destroy();
				}
			}
		}

		/// <summary>
		/// Produced resources are embedded only when a container exists and the type lacks
		/// FlagExtractProduction.
		/// </summary>
		private bool shouldEmbedProduction()
		{
			// ComponentType.FlagExtractProduction sends production to the floor even when a container exists.
			return mResourceContainer != null && !hasFlag( ComponentType.FlagExtractProduction );
		}

		private void completeProduction()
		{
			List<ProductionItem> productions = mComponentType.getProduction();
			List<ResourceType> resourceConsumption = mComponentType.getResourceConsumption();

			// Recipes take priority. Without a matching recipe, the plain consumption and
			// production lists are used.
			Recipe recipee = findRecipee();
			if ( recipee != null )
			{
				// A None first ingredient means the recipe takes no specific subtypes, so the plain
				// consumption list is used instead.
				if ( recipee.getIngredients()[ 0 ] != ResourceSubtype.None )
				{
					consumeResources( recipee );
				}
				else
				{
					consumeResources( resourceConsumption );
				}

				// A recipe yields the first production item's resource type with the recipe's meal
				// subtype, once per ingredient and at least once. Three ingredients give three
				// resources.
				for ( int i = 0, count = Mathf.Max( recipee.getIngredients().Length, 1 ); i < count; ++i )
				{
					produceResource( productions[ 0 ].getResourceType(), recipee.getMeal(), shouldEmbedProduction() );
				}
			}
			else
			{
				if ( resourceConsumption != null )
				{
					consumeResources( resourceConsumption );
				}

				// Alternative production makes only the selected item; otherwise every production
				// item is made once.
				if ( hasFlag( ComponentType.FlagAlternativeProduction ) ) // Select one item to be produced
				{
					produceItem( productions[ mProducedItemIndex ] );
				}
				else
				{
					for ( int i = 0; i < productions.Count; ++i )
					{
						produceItem( productions[ i ] );
					}
				}
			}

			// Progress restarts at 0, so any overshoot from the last increase is discarded.
			mProductionProgress.setValue( 0 );
		}

		/// <summary>
		/// Items without a resource type spawn a bot instead, placed inside, one unit beyond the
		/// component's radius along its forward direction.
		/// </summary>
		private void produceItem( ProductionItem item )
		{
			if ( item.getResourceType() != null )
			{
				produceResource( item.getResourceType(), item.getSubtype(), shouldEmbedProduction() );
			}
			else
			{
				Character.create( item.getBotType(), getPosition() + getTransform().forward * ( getRadius() + 1 ), Location.Interior );
			}
		}

		/// <summary>
		/// Returns the first recipe, in list order, whose ingredients are all in the container.
		/// usedSubtypes is cleared for each recipe, so checks for one recipe don't affect the next.
		/// Without a container, no recipe with ingredients matches.
		/// </summary>
		private Recipe findRecipee()
		{
			List<Recipe> recipees = mComponentType.getRecipes();
			List<ResourceSubtype> usedSubtypes = new List<ResourceSubtype>();
			if ( recipees != null )
			{
				int recipeeCount = recipees.Count;
				for ( int i = 0; i < recipeeCount; ++i )
				{
					Recipe recipee = recipees[ i ];
					ResourceSubtype[] ingredients = recipee.getIngredients();
					usedSubtypes.Clear();
					bool canProduce = true;
					for ( int j = 0, ingredientCount = ingredients.Length; j < ingredientCount; ++j )
					{
						if ( mResourceContainer == null || !mResourceContainer.contains( ingredients[ j ], usedSubtypes ) )
						{
							canProduce = false;
							break;
						}
					}

					if ( canProduce )
					{
						return recipee;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Maintained components pass timeStep divided by the decay time to updateIndicator while
		/// idle; a 600 s decay time gives 1/600 per second of timeStep. While someone is
		/// interacting, only the condition sign is refreshed.
		/// </summary>
		private void updateCondition( float timeStep )
		{
			if ( mComponentType.requiresMaintenance() )
			{
				if ( !anyInteractions() )
				{
					updateIndicator( mConditionIndicator, timeStep / mComponentType.getConditionDecayTime(), SignType.Condition );
				}
				else
				{
					updateSign( mConditionIndicator, SignType.Condition );
				}
			}
		}

		/// <summary>
		/// When the component and its parent are enabled, this clears the Disabled sign and sets
		/// the water and high-priority signs. Otherwise Disabled becomes the single critical sign.
		/// The colour target is refreshed last and fades in through updateTargetColor.
		/// </summary>
		public void updateWarnings()
		{
			if ( mEnabled && mParentConstruction.isEnabled() )
			{
				setSignDisabled( SignType.Disabled );

				if ( mComponentType.getWaterGeneration() < 0 ) // Requires water
				{
					if ( mParentConstruction.hasWater() )
					{
						setSignDisabled( SignType.Water );
					}
					else
					{
						setSignEnabled( SignType.Water, Sign.Severity.Critical );
					}
				}

				// The high-priority sign shows only on types that have an operator specialization.
				if ( isHighPriority() && mComponentType.getOperatorSpecialization() != null )
				{
					setSignEnabled( SignType.HighPriority, Sign.Severity.Low );
				}
				else
				{
					setSignDisabled( SignType.HighPriority );
				}
			}
			else
			{
				setSingleSignEnabled( SignType.Disabled, Sign.Severity.Critical );
			}

			setColor( calculateColor() );
		}

		/// <summary>
		/// Power and water items show 0 while the component or its parent is disabled.
		/// </summary>
		private void updateDescriptionItems()
		{
			if ( mPowerGenerationItem != null )
			{
				mPowerGenerationItem.setText( Util.gridResourceToString( mEnabled && mParentConstruction.isEnabled() ? -mComponentType.getPowerGeneration() : 0 ) );
			}
			if ( mWaterGenerationItem != null )
			{
				mWaterGenerationItem.setText( Util.gridResourceToString( mEnabled && mParentConstruction.isEnabled() ? -mComponentType.getWaterGeneration() : 0 ) );
			}
		}

		/// <summary>
		/// Expects the resource to be in the container, which must exist.
		/// </summary>
		private void consumeResource( Resource resource )
		{
			mResourceContainer.remove( resource );
			resource.destroy();
		}

		public ComponentType getComponentType()
		{
			return mComponentType;
		}

		/// <summary>
		/// Teardown order: base cleanup, sparks, stored resources, root object, registry entries,
		/// then the parent. The dictionary entry is removed with the same reference passed to
		/// Object.Destroy, before mObject is set to null.
		/// </summary>
		public override void destroy()
		{
			base.destroy();

			if ( mSparks != null )
			{
				Singleton<ParticleManager>.getInstance().destroy( mSparks );
				mSparks = null;
			}

			if ( mResourceContainer != null )
			{
				mResourceContainer.destroyResources();
			}

			UnityEngine.Object.Destroy( mObject );
			mComponentDictionary.Remove( mObject );
			mComponents.Remove( this );

			mParentConstruction.removeComponent( this );
			// Setting mObject to null makes isDestroyed true, and the point getters check mObject
			// and return null.
			mObject = null;
			mModel = null;
			mTransitionPoints = null;
			mAnchorPoints = null;

			// Releases the claimed module and surveyed constructions so they no longer point at
			// this component.
			if ( mRemoteModule != null )
			{
				mRemoteModule.setOperatorComponent( null );
			}
			if ( mSurveyedConstructions != null )
			{
				int surveyedConstructionCount = mSurveyedConstructions.Count;
				for ( int i = 0; i < surveyedConstructionCount; ++i )
				{
					mSurveyedConstructions[ i ].setSurveyorComponent( null );
				}
			}

			mMaterials.destroyAll();
		}

		/// <summary>
		/// Sets the world position; both setRotation overloads set local rotation.
		/// </summary>
		public void setPosition( Vector3 position )
		{
			mObject.transform.position = position;
		}

		public void setRotation( Quaternion rotation )
		{
			mObject.transform.localRotation = rotation;
		}

		public void setRotation( float rotationDegrees )
		{
			mObject.transform.localRotation = Quaternion.Euler( 0, rotationDegrees, 0 );
		}

		/// <summary>
		/// Requires a container. shouldEmbedProduction only picks this path when one exists.
		/// </summary>
		public void embedResource( Resource resource )
		{
			mResourceContainer.add( resource );
		}

		/// <summary>
		/// Returns false when there is no container.
		/// </summary>
		public bool isSpaceAvailable()
		{
			if ( mResourceContainer != null )
			{
				return mResourceContainer.isSpaceAvailable();
			}

			return false;
		}

		/// <summary>
		/// Without a container, the component counts as full (1.0), which adds the full 50 penalty
		/// in findTransformer.
		/// </summary>
		public float getStorageRatio()
		{
			if ( mResourceContainer != null )
			{
				return mResourceContainer.getStoragetRatio();
			}
			return 1.0f;
		}

		/// <summary>
		/// Each stored resource adds one unit of its type to the base recycle amounts.
		/// </summary>
		public override ResourceAmounts calculateRecycleAmounts()
		{
			ResourceAmounts amounts = base.calculateRecycleAmounts();

			// Add amounts from the resource container
			if ( mResourceContainer != null )
			{
				int resourceCount = mResourceContainer.getResourceCount();
				for ( int i = 0; i < resourceCount; ++i )
				{
					amounts.add( mResourceContainer.getResources()[ i ].getResourceType(), 1 );
				}
			}

			return amounts;
		}

		/// <summary>
		/// Drops recycled resources in a repeating 2×2 pattern on world axes: index 0 goes to
		/// (-0.5, 0, -0.5), 1 to (0.5, 0, -0.5), 2 to (-0.5, 0, 0.5), 3 to (0.5, 0, 0.5), and 4
		/// starts over.
		/// </summary>
		public override void recycle()
		{
			ResourceAmounts amounts = calculateRecycleAmounts();
			if ( amounts != null )
			{
				int index = 0;
				foreach ( ResourceAmount resourceAmount in amounts )
				{
					for ( int i = 0; i < resourceAmount.getAmount(); ++i )
					{
						Vector3 forwardOffset = new Vector3( ( index % 2 - 0.5f ), 0.0f, ( index / 2 % 2 - 0.5f ) );
						Resource resource = Resource.create( resourceAmount.getResourceType(), getPosition() + forwardOffset, Location.Interior );
						resource.setRotation( getTransform().rotation );
						resource.drop( Resource.State.Idle );

						++index;
					}
				}
			}
		}

		/// <summary>
		/// Returns true only for healing components. done is true once the character's health is
		/// maxed out, and false for any other component.
		/// </summary>
		private bool updateHeal( Character character, float timeStep, out bool done )
		{
			done = false;
			// ComponentType.FlagHeal marks healing components; done is set once health is maxed.
			if ( hasFlag( ComponentType.FlagHeal ) )
			{
				done = character.isStatusMaxedOut( CharacterIndicator.Health );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds the amount to condition and returns whatever the indicator's increase reports.
		/// </summary>
		public override bool repair( float amount )
		{
			return mConditionIndicator.increase( amount );
		}

		/// <summary>
		/// Refreshes signs and description items immediately rather than waiting for the next tick.
		/// </summary>
		public override void setEnabled( bool enabled )
		{
			base.setEnabled( enabled );

			updateWarnings();
			updateDescriptionItems();
		}

		public override bool canBeDisabled()
		{
			return mComponentType.hasFlag( ComponentType.FlagCanBeDisabled ); // Disableable
		}

		/// <summary>
		/// A component counts as damaged when its condition is valid but not Optimal and its
		/// operator specialization matches. Types that are not maintained keep an invalid condition
		/// from init and never qualify.
		/// </summary>
		public override bool isDamaged( Specialization specialization )
		{
			if ( mConditionIndicator.isValidValue() )
			{
				return mConditionIndicator.isValidValue() && mConditionIndicator.getLevel() != IndicatorLevel.Optimal && mComponentType.getOperatorSpecialization() == specialization;
			}

			return false;
		}

		/// <summary>
		/// Embedded output is created at the component's position and added to the container.
		/// </summary>
		private void produceResource( ResourceType resourceType, ResourceSubtype subtype, bool embedded )
		{
			if ( embedded )
			{
				Resource resource = Resource.create( resourceType, subtype, getPosition(), Location.Interior );
				embedResource( resource );
			}
			else
			{
				// Otherwise the parent's 2D resource positions are mapped onto its right/forward
				// plane. Only those closer to this component than 0.75 × the parent's radius are
				// kept.
				List<Vector2> resourcePositions = mParentConstruction.getResourcePositions();
				if ( resourcePositions != null )
				{
					List<Vector3> resourceWorldPositions = new List<Vector3>();
					Vector3 constructionResourcePosition = getPosition();
					Transform constructionTransform = mParentConstruction.getTransform();
					float constructionRadiusSquared = mParentConstruction.getRadius() * 0.75f;
					foreach ( Vector2 currentResourcePosition in resourcePositions )
					{
						Vector3 worldResourcePosition = constructionTransform.position + constructionTransform.right * currentResourcePosition.x + constructionTransform.forward * currentResourcePosition.y;
						float distance = ( constructionResourcePosition - worldResourcePosition ).magnitude;
						if ( distance < constructionRadiusSquared )
						{
							resourceWorldPositions.Add( worldResourcePosition );
						}
					}

					// Round-robin over the kept positions. The index is advanced before the
					// lookup, so from 0 with 3 candidates the first drop uses index 1.
					mNextProductionPosition = ( mNextProductionPosition + 1 ) % resourceWorldPositions.Count;

					Vector3 resourcePosition = resourceWorldPositions[ mNextProductionPosition ];
					Vector3 floorPosition;
					if ( PhysicsUtil.findFloor( resourcePosition, out floorPosition, 0x1400 ) )
					{
						// A resource is dropped only where a floor is found less than 2 units
						// above the component. Otherwise nothing is produced for this call.
						if ( floorPosition.y - getPosition().y < 2 ) // Avoids producing things on large constructions when they are near edges, showing above the ground
						{
							Resource resource = Resource.create( resourceType, subtype, resourcePosition, Location.Interior );
							resource.setRotation( mObject.transform.rotation );
							resource.drop( Resource.State.Idle );
						}
					}
				}
				else
				{
					// A parent without resource positions gets the drop 2.25 units in front of the
					// component.
					Resource resource = Resource.create( resourceType, subtype, getPosition() + getTransform().forward * 2.25f, Location.Interior );
					resource.setRotation( getTransform().rotation );
					resource.drop( Resource.State.Idle );
				}
			}
		}

		public override Location getBuildLocation()
		{
			return Location.Interior;
		}

		public override ResourceAmounts calculateCost()
		{
			return mComponentType.getConstructionCosts().clone();
		}

		public override int getMaxUsers()
		{
			return mComponentType.getMaxUsers();
		}

		/// <summary>
		/// Returns the current index and advances it cyclically. With 3 anchors and index 2, it
		/// returns 2 and the next index becomes 0. Without anchors, the index does not change.
		/// </summary>
		public int nextInteractionPointIndex()
		{
			int currentIndex = mInteractionPointIndex;
			if ( mAnchorPoints != null && mAnchorPoints.Count > 0 )
			{
				mInteractionPointIndex = ( mInteractionPointIndex + 1 ) % mAnchorPoints.Count;
			}
			return currentIndex;
		}

		/// <summary>
		/// Sets the next index to the one after currentIndex, wrapped by the anchor count. The
		/// anchor list must exist.
		/// </summary>
		public void setUsedInteractionPointIndex( int currentIndex )
		{
			if ( mAnchorPoints.Count > 0 )
			{
				mInteractionPointIndex = ( currentIndex + 1 ) % mAnchorPoints.Count;
			}
		}

		/// <summary>
		/// -1 selects the current interaction index. The index wraps by the anchor count, so 4 with
		/// 3 anchors selects anchor 1.
		/// </summary>
		public Transform getAnchorPoint( int index = -1 )
		{
			if ( mObject != null )
			{
				if ( index == -1 )
				{
					index = mInteractionPointIndex;
				}

				if ( mAnchorPoints != null && mAnchorPoints.Count > 0 )
				{
					return mAnchorPoints[ index % mAnchorPoints.Count ].transform;
				}
			}

			return null;
		}

		/// <summary>
		/// Prefers the transition point at the current index and falls back to the anchor point.
		/// </summary>
		public Transform getTargetPoint()
		{
			if ( mObject != null )
			{
				Transform transitionPoint = getTransitionPoint( mInteractionPointIndex );
				if ( transitionPoint == null )
				{
					transitionPoint = getAnchorPoint( mInteractionPointIndex );
				}

				return transitionPoint;
			}

			return null;
		}

		/// <summary>
		/// The index is not wrapped, so it must be below the number of resource points.
		/// </summary>
		public Transform getResourcePoint( int index = 0 )
		{
			if ( mObject != null && mResourcePoints != null && mResourcePoints.Count > 0 )
			{
				return mResourcePoints[ index ].transform;
			}

			return null;
		}

		/// <summary>
		/// Unlike getAnchorPoint, the index is not wrapped, so it must be below the number of
		/// transition points.
		/// </summary>
		public Transform getTransitionPoint( int index = -1 )
		{
			if ( mObject != null )
			{
				if ( index == -1 )
				{
					index = mInteractionPointIndex;
				}

				if ( mTransitionPoints != null && mTransitionPoints.Count > 0 )
				{
					return mTransitionPoints[ index ].transform;
				}
			}

			return null;
		}

		/// <summary>
		/// Indexes the type's transition-in array directly. The index must be in range when the
		/// array exists.
		/// </summary>
		public CharacterAnimation getAnimationInTransition( int index )
		{
			CharacterAnimation[] transitions = mComponentType.getTransitionInAnimations();
			if ( transitions != null )
			{
				return transitions[ index ];
			}

			return null;
		}

		/// <summary>
		/// Also returns null once the model is gone.
		/// </summary>
		public CharacterAnimation getAnimationOutTransition( int index )
		{
			if ( mModel != null )
			{
				CharacterAnimation[] transitions = mComponentType.getTransitionOutAnimations();
				if ( transitions != null )
				{
					return transitions[ index ];
				}
			}

			return null;
		}

		public override string ToString()
		{
			return getName();
		}

		public bool hasFlag( int flag )
		{
			return mComponentType.hasFlag( flag );
		}

		/// <summary>
		/// Components that consume water are not operational while the parent lacks water.
		/// Otherwise the component must be alive, built and enabled, and the parent must be
		/// operational.
		/// </summary>
		public bool isOperational()
		{
			if ( mComponentType.getWaterGeneration() < 0 && !mParentConstruction.hasWater() )
			{
				return false;
			}

			return !isDestroyed() && isBuilt() && mEnabled && mParentConstruction.isOperational();
		}

		/// <summary>
		/// Components with FlagNoPowerNeeded skip the water check and the parent's operational
		/// check.
		/// </summary>
		private bool canBeUsed()
		{
			if ( hasFlag( ComponentType.FlagNoPowerNeeded ) ) // Can be used when disabled
			{
				// ComponentType.FlagNoPowerNeeded allows use without power or other operational checks, but still needs
				// this component and its parent enabled.
				return !isDestroyed() && isBuilt() && mEnabled && mParentConstruction.isEnabled();
			}

			return isOperational();
		}

		/// <summary>
		/// destroy sets mObject to null, so this becomes true only after destroy.
		/// </summary>
		public override bool isDestroyed()
		{
			return mObject == null;
		}

		/// <summary>
		/// Changing the item restarts production progress from 0. The icon is updated only for
		/// alternative-production types.
		/// </summary>
		public void setProducedItemIndex( int index )
		{
			mProducedItemIndex = index;

			// Reset production progress so the icon can be properly updated
			mProductionProgress.setValue( 0 );

			// Update the production progress icon
			if ( hasFlag( ComponentType.FlagAlternativeProduction ) && mProductionProgress != null )
			{
				mProductionProgress.setIcon( mComponentType.getProduction()[ mProducedItemIndex ].getIcon() );
			}
		}

		public int getProducedItemIndex()
		{
			return mProducedItemIndex;
		}

		/// <summary>
		/// Only trees are halved, and only at night. Division truncates toward zero, so -5 becomes
		/// -2.
		/// </summary>
		public int getOxygenGeneration()
		{
			int oxygenGeneration = mComponentType.getOxygenGeneration();
			if ( mComponentType.hasFlag( ComponentType.FlagTree ) ) // Half generation at night
			{
				EnvironmentManager environmentManager = Singleton<EnvironmentManager>.getInstance();
				if ( !environmentManager.isDay() )
				{
					// With integer division, 5 becomes 2.
					oxygenGeneration = oxygenGeneration / 2;
				}
			}
			return oxygenGeneration;
		}

		public override int getId()
		{
			return mId;
		}

		/// <summary>
		/// Uses the type's override bounds or the first mesh's bounds, and tests the ray in the
		/// first mesh object's local space. The returned distance is in those local units.
		/// </summary>
		public bool selectionCast( Ray ray, out float distance )
		{
			Bounds? bounds = mComponentType.getOverrideSelectionBounds();
			if ( bounds == null && mMeshFilters != null && mMeshFilters.Length > 0 && mMeshFilters[ 0 ].sharedMesh != null )
			{
				bounds = mMeshFilters[ 0 ].sharedMesh.bounds;
			}

			if ( bounds.HasValue ) // Single model
			{
				Transform transform = mMeshFilters[ 0 ].gameObject.transform;
				Vector3 localScale = transform.localScale;
				// The scale is replaced with one only long enough to build the local ray, then
				// restored, so a shrunken model is picked as if it were full size.
				if ( transform.localScale.y < 0.5f ) // 0.1f is the small scale for storage modules
				{
					transform.localScale = Vector3.one;
				}
				Ray modelRay = new Ray( transform.InverseTransformPoint( ray.origin ), transform.InverseTransformDirection( ray.direction ) );
				transform.localScale = localScale;

				return bounds.Value.IntersectRay( modelRay, out distance );
			}

			distance = 0;
			return false;
		}

		/// <summary>
		/// Treats both components as circles: radii 1 and 1.5 overlap at any centre distance below
		/// 2.5.
		/// </summary>
		public bool intersects( ConstructionComponent component )
		{
			return ( getPosition() - component.getPosition() ).magnitude < getRadius() + component.getRadius();
		}

		public override float getRepairTime()
		{
			return mComponentType.getRepairTime();
		}

		public override float getSignYOffset()
		{
			return getHeight() + 0.5f;
		}

		public override float getSignSize()
		{
			return 1;
		}

		/// <summary>
		/// Only one component per construction plays a given sound. Siblings, including this one,
		/// are checked for an active id of the same definition. The loop fades out when interaction
		/// stops, but is not stopped just because the camera moves out of range.
		/// </summary>
		public void updateSound()
		{
			if ( mSound != null )
			{
				if ( anyInteractions() )
				{
					if ( CameraManager.getInstance().isSoundInRange( mSound, getPosition() ) )
					{
						bool playing = false;
						for ( int i = 0; i < mParentConstruction.getComponentCount(); ++i )
						{
							ConstructionComponent component = mParentConstruction.getComponent( i );
							if ( component.mSound == mSound && component.mSoundId != -1 )
							{
								playing = true;
							}
						}

						if ( !playing && mSoundId == -1 )
						{
							mSoundId = Singleton<AudioPlayer>.getInstance().playLoop( mSound, this );
						}
					}
				}
				else if ( mSoundId != -1 )
				{
					Singleton<AudioPlayer>.getInstance().fadeSound( mSoundId );
					mSoundId = -1;
				}
			}
		}

		/// <summary>
		/// A component waits for materials only while its parent is powered.
		/// </summary>
		public override bool isAwaitingMaterials()
		{
			return base.isAwaitingMaterials() && getParentConstruction().isPowered();
		}

		#region Static
		/// <summary>
		/// Only root objects are keys, so hits on model children don't resolve here.
		/// </summary>
		public static ConstructionComponent find( GameObject gameObject )
		{
			if ( mComponentDictionary.ContainsKey( gameObject ) )
			{
				return mComponentDictionary[ gameObject ];
			}

			return null;
		}

		public static ConstructionComponent findComponentAwaitingMaterials( Character character, ResourceType resourceType )
		{
			return (ConstructionComponent) SearchUtil.findAwaitingMaterials<ConstructionComponent>( mComponents, character, resourceType );
		}

		public static void findConstructionAwaitingMaterials( Character character, SortedList<float, Buildable> sortedList )
		{
			SearchUtil.findAwaitingMaterials<ConstructionComponent>( mComponents, character, sortedList );
		}

		public static ConstructionComponent find( Vector3 position, BuildableState state, int maxTargets )
		{
			return (ConstructionComponent) SearchUtil.find<ConstructionComponent>( mComponents, position, state, maxTargets);
		}

		public static ConstructionComponent findAwaitingBuilder( Character character )
		{
			return (ConstructionComponent) SearchUtil.findAwaitingBuilder<ConstructionComponent>( mComponents, character );
		}

		/// <summary>
		/// Scores each candidate by distance plus 5 per unit of the first production resource
		/// already in colony stock. A component 10 away with 4 in stock scores 30, so one 25 away
		/// whose product has no stock wins. Candidates must need an operator of this specialization
		/// and have no other potential users.
		/// </summary>
		public static ConstructionComponent findUnoperated( Character character, Specialization specialization, bool highPriority )
		{
			float distanceBest = float.MaxValue;
			ConstructionComponent componentBest = null;
			ResourceAmounts amounts = Resource.getTotalAmounts();

			int count = mComponents.Count;
			for ( int i = 0; i < count; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() && component.getParentConstruction().isSurvivable( character ) )
				{
					ComponentType componentType = component.getComponentType();
					if ( component.requiresOperator() && componentType.getOperatorSpecialization() == specialization && component.getPotentialUserCount( character ) == 0 )
					{
						// With highPriority set, only components in high-priority constructions
						// qualify.
						if ( !highPriority || component.getParentConstruction().isHighPriority() )
						{
							float distance = ( component.getPosition() - character.getPosition() ).magnitude;
							ResourceType productionResourceType = null;
							if ( componentType.getProduction() != null )
							{
								productionResourceType = componentType.getProduction()[ 0 ].getResourceType();
								distance += amounts.getAmount( productionResourceType ) * 5;
							}
							if ( distance < distanceBest )
							{
								distanceBest = distance;
								componentBest = component;
							}
						}
					}
				}
			}

			return componentBest;
		}
		#endregion

		public override bool isHighPriority()
		{
			return mParentConstruction.isHighPriority();
		}

		/// <summary>
		/// Needs the operator flag, and producers must also be able to produce. Components that
		/// operate a module remotely qualify only while an unoperated module of that type exists.
		/// </summary>
		private bool requiresOperator()
		{
			if ( hasFlag( ComponentType.FlagRequiresOperator ) && ( !mComponentType.isProducer() || canProduce() ) ) // Target only if the right component can be produced
			{
				ModuleType operatedModuleType = mComponentType.getOperatedModuleType();
				if ( operatedModuleType == null )
				{
					return true;
				}

				Module unoperatedModule = Module.findUnoperated( operatedModuleType );
				if ( unoperatedModule != null )
				{
					return true;
				}
			}

			return false;
		}

		public override bool isSurvivable( Character character )
		{
			return mParentConstruction.isSurvivable( character );
		}

		#region Static
		/// <summary>
		/// Picks the nearest operational, survivable component with the flag and no usage cooldown
		/// for this character. Squared distances keep the same order as real distances. emergency
		/// ignores the user limit.
		/// </summary>
		public static ConstructionComponent findFree( Character character, int flag, bool emergency = false )
		{
			float closestDistance = float.MaxValue;
			ConstructionComponent result = null;
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() && component.mParentConstruction.isSurvivable( character ) )
				{
					float usageCooldown = character.getUsageCooldown( component.getComponentType() );
					if ( usageCooldown == 0 && component.getComponentType().hasFlag( flag ) )
					{
						if ( emergency || component.getPotentialUserCount( character ) < component.getMaxUsers() )
						{
							float distance = ( component.getPosition() - character.getPosition() ).sqrMagnitude;
							if ( distance < closestDistance )
							{
								closestDistance = distance;
								result = component;
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Picks the nearest component whose type consumes the given resource, using the same
		/// checks as findFree but always enforcing the user limit.
		/// </summary>
		public static ConstructionComponent findPlaceToConsume( Character character, ResourceType resourceType )
		{
			float closestDistance = float.MaxValue;
			ConstructionComponent result = null;
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() && component.mParentConstruction.isSurvivable( character ) )
				{
					float usageCooldown = character.getUsageCooldown( component.getComponentType() );
					if ( usageCooldown == 0 && component.getComponentType().getConsumedResource() == resourceType && component.getPotentialUserCount( character ) < component.getMaxUsers() )
					{
						float distance = ( component.getPosition() - character.getPosition() ).sqrMagnitude;
						if ( distance < closestDistance )
						{
							closestDistance = distance;
							result = component;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Lower scores win. High priority subtracts 100. Very low condition subtracts 10;
		/// extremely low subtracts 20 only when very low is false, since only one bonus applies. A
		/// high-priority, very low component 30 away scores -80.
		/// </summary>
		public static ConstructionComponent findDamaged( Character character, Specialization specialization )
		{
			float closestDistance = float.MaxValue;
			ConstructionComponent result = null;
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isDamaged( specialization ) && component.isBuilt() && component.getPotentialUserCount( character ) == 0 )
				{
					float distance = ( component.getPosition() - character.getPosition() ).magnitude;
					if ( component.isHighPriority() )
					{
						distance -= 100.0f;
					}

					if ( component.mConditionIndicator.isVeryLow() )
					{
						distance -= 10.0f;
					}
					else if ( component.mConditionIndicator.isExtremelyLow() )
					{
						distance -= 20.0f;
					}

					if ( distance < closestDistance )
					{
						closestDistance = distance;
						result = component;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Scores by distance plus storage ratio × 50, minus 50 for high priority. A half-full
		/// component 20 away scores 45. Candidates must be under the manufacture limit and have the
		/// resource among their predicted needs. requiredComponentType narrows the search to one
		/// type.
		/// </summary>
		public static ConstructionComponent findTransformer( Character character, ResourceType resourceType, ComponentType requiredComponentType = null )
		{
			float closestDistance = float.MaxValue;
			ConstructionComponent result = null;
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() )
				{
					ComponentType componentType = component.getComponentType();
					if ( requiredComponentType == null || componentType == requiredComponentType )
					{
						if ( component.getComponentType().isTransformer() && Singleton<ManufactureLimits>.getInstance().isUnderLimit( component ) )
						{
							List<ResourceType> neededResources = component.getPredictedNeededResources( character );
							if ( neededResources != null && neededResources.Contains( resourceType ) )
							{
								float distance = ( character.getPosition() - component.getPosition() ).magnitude;

								float storageRatio = component.getStorageRatio();
								float score = distance + storageRatio * 50;

								if ( component.isHighPriority() )
								{
									score -= 50.0f;
								}

								if ( score < closestDistance )
								{
									closestDistance = score;
									result = component;
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Collects every operational transformer with predicted needs, together with its distance.
		/// Unlike findTransformer, it does not check manufacture limits.
		/// </summary>
		public static TransformerList findTransformers( Character character )
		{
			TransformerList transformers = new TransformerList();
			Vector3 position = character.getPosition();
			int count = mComponents.Count;
			for ( int i = 0; i < count; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() && component.getComponentType().isTransformer() )
				{
					List<ResourceType> neededResources = component.getPredictedNeededResources( character );
					if ( neededResources != null && neededResources.Count > 0 )
					{
						float distance = ( position - component.getPosition() ).magnitude;
						transformers.add( new TransformerEntry( component, distance, neededResources ) );
					}
				}
			}

			return transformers;
		}

		/// <summary>
		/// Only empties the registries; components and their objects are left untouched.
		/// </summary>
		public static void clear()
		{
			mComponentDictionary.Clear();
			mComponents.Clear();
		}

		/// <summary>
		/// Returns the first operational match in creation order.
		/// </summary>
		public static ConstructionComponent findOperational( ComponentType componentType )
		{
			int count = mComponents.Count;
			for ( int i = 0; i < count; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.isOperational() && component.getComponentType() == componentType )
				{
					return component;
				}
			}

			return null;
		}

		/// <summary>
		/// Linear scan of the registry by id.
		/// </summary>
		public static ConstructionComponent find( int id )
		{
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				if ( component.getId() == id )
				{
					return component;
				}
			}

			return null;
		}

		/// <summary>
		/// Re-links remote modules after loading. Only components that already report interactions
		/// claim a module.
		/// </summary>
		public static void onPostLoad()
		{
			int componentCount = mComponents.Count;
			for ( int i = 0; i < componentCount; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				component.updateRemoteOperation();
			}
		}

		/// <summary>
		/// Counts only operational components, so built but disabled ones don't make this true.
		/// </summary>
		public static bool isComponentTypeBuilt( ComponentType componentType )
		{
			int count = mComponents.Count;
			for ( int i = 0; i < count; ++i )
			{
				if ( mComponents[ i ].getComponentType() == componentType && mComponents[ i ].isOperational() )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True only while a component of the type is in the Placed state.
		/// </summary>
		public static bool isComponentTypePlaced( ComponentType componentType )
		{
			int count = mComponents.Count;
			for ( int i = 0; i < count; ++i )
			{
				if ( mComponents[ i ].getComponentType() == componentType && mComponents[ i ].getState() == BuildableState.Placed )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true for an empty registry.
		/// </summary>
		public static bool allBuilt()
		{
			for ( int i = 0; i < mComponents.Count; ++i )
			{
				if ( !mComponents[ i ].isBuilt() )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Skips components whose parent reports isTopOn and returns the nearest hit. With no hit,
		/// it returns null and the distance is positive infinity.
		/// </summary>
		public static ConstructionComponent selectionCastAll( Ray ray, out float distance )
		{
			int componentCount = mComponents.Count;
			float distanceBest = float.PositiveInfinity;
			ConstructionComponent componentBest = null;
			for ( int i = 0; i < componentCount; ++i )
			{
				if ( !mComponents[i].getParentConstruction().isTopOn() )
				{
					float distanceCurrent = float.PositiveInfinity;
					if ( mComponents[ i ].selectionCast( ray, out distanceCurrent ) && distanceCurrent < distanceBest )
					{
						distanceBest = distanceCurrent;
						componentBest = mComponents[ i ];
					}
				}
			}

			distance = distanceBest;

			return componentBest;
		}

		/// <summary>
		/// Counts all registered components of the type, whatever their state.
		/// </summary>
		public static int getCountOfType( ComponentType componentType )
		{
			int componentCount = mComponents.Count;
			int count = 0;
			for ( int i = 0; i < componentCount; ++i )
			{
				if ( mComponents[ i ].getComponentType() == componentType )
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Counts only operational components of the type.
		/// </summary>
		public static int getOperationalCountOfType( ComponentType componentType )
		{
			int componentCount = mComponents.Count;
			int count = 0;
			for ( int i = 0; i < componentCount; ++i )
			{
				if ( mComponents[ i ].getComponentType() == componentType && mComponents[ i ].isOperational() )
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Counts built components of the type, operational or not.
		/// </summary>
		public static int getBuiltCountOfType( ComponentType componentType )
		{
			int componentCount = mComponents.Count;
			int count = 0;
			for ( int i = 0; i < componentCount; ++i )
			{
				if ( mComponents[ i ].getComponentType() == componentType && mComponents[ i ].isBuilt() )
				{
					++count;
				}
			}

			return count;
		}

		/// <summary>
		/// Disables model animations while paused and re-enables them otherwise.
		/// </summary>
		public static void onTimeScaleChanged( float timeScale, bool paused )
		{
			for ( int i = 0; i < mComponents.Count; ++i )
			{
				ConstructionComponent component = mComponents[ i ];
				Animation animation = component.mAnimation;
				if ( animation != null )
				{
					animation.enabled = !paused;
				}
			}
		}
		#endregion

		/// <summary>
		/// Changes only the world height, keeping x and z.
		/// </summary>
		public void setPositionY( float y )
		{
			Vector3 position = mObject.transform.position;
			position.y = y;
			mObject.transform.position = position;
		}

		public const float PlacementOffset = 0.1f;

		private GameObject mObject;
		private GameObject mModel;
		private GameObject mTree;
		private ResourceContainer mResourceContainer;
		private ComponentType mComponentType;
		private Indicator mProductionProgress;
		private Indicator mConditionIndicator;
		/// <summary>
		/// Cursor into mAnchorPoints, advanced by nextInteractionPointIndex and
		/// setUsedInteractionPointIndex.
		/// </summary>
		private int mInteractionPointIndex;
		/// <summary>
		/// Round-robin cursor over the filtered floor positions in produceResource.
		/// </summary>
		private int mNextProductionPosition;
		private float mUsageTime;
		/// <summary>
		/// Seconds since the component was built, driving tree growth; it is saved and also reset
		/// when sparks first appear.
		/// </summary>
		private float mTime;
		private int mId;
		/// <summary>
		/// Which production item an alternative-production type makes; it is saved with the
		/// component.
		/// </summary>
		private int mProducedItemIndex;
		private MeshFilter[] mMeshFilters;
		private Module mRemoteModule;
		private Animation mAnimation;
		private ParticleSystemData mSparks;
		private DescriptionItem mOxygenGenerationItem;
		private DescriptionItem mPowerGenerationItem;
		private DescriptionItem mWaterGenerationItem;
		private DescriptionItem mOwnedByDescriptionItem;
		private SoundDefinition mSound;

		private List<Construction> mSurveyedConstructions;
		private List<GameObject> mAnchorPoints;
		private List<GameObject> mTransitionPoints;
		private List<GameObject> mResourcePoints;
		private List<GameObject> mParticlePoints;
		private Construction mParentConstruction;
		/// <summary>
		/// The colour currently applied to the model, faded toward mTargetColor by
		/// updateTargetColor.
		/// </summary>
		private Color mColor = ColorNormal;
		private Color mTargetColor = ColorNormal;
		/// <summary>
		/// -1 means no loop is playing; updateSound and the spark sound methods rely on this value.
		/// </summary>
		private int mSparksSoundId = -1;
		private int mSoundId = -1;
		/// <summary>
		/// Material instances created for this component, destroyed on every model rebuild and in
		/// destroy.
		/// </summary>
		private ObjectList<Material> mMaterials = new ObjectList<Material>();
	}
}
