/*
 * Base class for placed structures, keeping every instance in static registries that the static
 * helpers scan for updates, searches, saving and staged loading. Each instance owns a root scene
 * object and model, links to neighbouring constructions, components, a resource grid reference,
 * and condition and oxygen indicators. Placement hides the model except for floors, startBuilding
 * splits it into build tasks that updateBuild raises piece by piece, and onBuilt reveals it, adds
 * indicators and resets the grids. updateAll runs update on every construction for oxygen flow,
 * grid rebuilding, lights, roof fading and colour easing, and runs tick on one frame in 64 with a
 * scaled step to refresh warnings and indicators. Loading runs in three Loader stages: modules,
 * then connections resolved by saved ids, then grids and colours.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
  public abstract class Construction : Buildable
  {
    /// <summary>
    /// Game time a construction must have been built before an oxygen warning can post a message;
    /// shouldDisplayWarningMessages compares mTimeBuilt against it too.
    /// </summary>
    public const float MessageTimeThreshold = 60.0f;

    /// <summary>Flags tested with hasFlag, which a Module answers from its ModuleType.</summary>
    public static class Flags { public const int Mine = ModuleType.FlagMine; }

    // --------------------------------
    // Instance data
    // --------------------------------
    protected GameObject mObject;
    /// <summary>
    /// Visual model under the root object; build tasks, colouring, animation and getPoint all work
    /// on its hierarchy, and getSelectionModel returns it for outlines.
    /// </summary>
    protected GameObject mModel;
    /// <summary>
    /// Neighbouring constructions. Oxygen flows along these links, and isOperational, the action
    /// menu and grid rebuilding test them. end asks each one to drop this construction.
    /// </summary>
    protected List<Construction> mLinks = new List<Construction>();

    // Sub-objects
    protected GameObject mObjectFloor;
    protected GameObject mObjectBase;
    /// <summary>
    /// Opaque roof part, switched on and off by updateTopRender while the roof fades.
    /// </summary>
    protected GameObject mObjectOpaque;
    /// <summary>
    /// Translucent shell: its alpha follows mTopAlpha, it is hidden while the construction is
    /// extremely damaged, and its tag decides whether roof fading and colour easing touch it.
    /// </summary>
    protected GameObject mObjectTranslucent;
    protected GameObject mObjectMobile;
    protected GameObject mObjectSignAnchor;
    
    /// <summary>
    /// Ordered pieces animated during construction. initBuildtasks fills it and onBuilt sets it to
    /// null; null also makes startBuilding rebuild it.
    /// </summary>
    protected List<BuildTask> mBuildTasks;

    /// <summary>
    /// Index of the piece currently rising. It only increases, so once it reaches the task count
    /// updateBuild stops animating and only forwards to the base.
    /// </summary>
    protected int mCurrentBuildTask;

    /// <summary>
    /// Whether the grid supplies power. Set through setPower, it gates isOperational and light
    /// emission and picks the power-off colour for consumers.
    /// </summary>
    protected bool mPower;
    /// <summary>
    /// Water supply flag set by setHasWater; drives the water sign and the no-water colour for
    /// water consumers.
    /// </summary>
    protected bool mHasWater;
    /// <summary>
    /// Interior lock. While set, oxygen exchange with links stops in both directions, because
    /// updateOxygen checks it on this side and on the neighbour's side. Impacts set it; tick clears
    /// it once condition recovers.
    /// </summary>
    protected bool mLocked;
    /// <summary>
    /// Saved with the construction. Shows the high-priority sign and row and lowers the repair
    /// score in findDamaged; updateBuild clears it on every build step.
    /// </summary>
    protected bool mHighPriority;

    /// <summary>
    /// Resource grid this construction belongs to, or null. A built construction with a null grid
    /// triggers a full calculateGrid on its next update, and the static resetGrid nulls it on every
    /// construction.
    /// </summary>
    protected Grid mGrid;

    /// <summary>
    /// Generated in init or read back from a save. Links are resolved by it on load, and its low
    /// six bits choose the frame on which updateAll ticks this construction.
    /// </summary>
    protected int mId;

    /// <summary>
    /// Tick time accumulated since completion, saved and loaded; compared with MessageTimeThreshold
    /// to hold back oxygen messages for new buildings.
    /// </summary>
    protected double mTimeBuilt;

    /// <summary>
    /// Condition from 0 to 1. Extremely low means broken: operation stops, oxygen drains, the shell
    /// is hidden and the colour turns to power-off.
    /// </summary>
    protected Indicator mConditionIndicator;
    /// <summary>
    /// Oxygen level; -1 marks it uninitialized until updateOxygen first sets it to 0 on a built
    /// interior construction.
    /// </summary>
    protected Indicator mOxygenIndicator;
    /// <summary>
    /// Created only for generators or storage; tick shows grid consumption as the value against
    /// grid generation as the maximum.
    /// </summary>
    protected Indicator mPowerGridIndicator;
    protected Indicator mWaterGridIndicator;

    /// <summary>
    /// Description rows created on demand; each update method does nothing while its row is null.
    /// </summary>
    protected DescriptionItem mPowerDescriptionItem;
    protected DescriptionItem mWaterDescriptionItem;
    protected DescriptionItem mOxygenDescriptionItem;

    /// <summary>
    /// Attached components: updated and ticked with the construction, saved under "components", and
    /// destroyed in end.
    /// </summary>
    protected List<ConstructionComponent> mComponents = new List<ConstructionComponent>();
    
    /// <summary>
    /// Point light child created lazily by updateLight and destroyed once faded out.
    /// </summary>
    protected Light mLightComponent;
    /// <summary>
    /// Night light switch, set from day or night in onBuilt and by setAllLightsEnabled; one of the
    /// conditions in isEmittingLight.
    /// </summary>
    protected bool mLightEnabled = false;

    /// <summary>
    /// Current roof visibility from 0 to 1, stepped by updateTopRender. Only exactly 1 counts as
    /// top on for warnings and component picking.
    /// </summary>
    protected float mTopAlpha = 1.0f;
    /// <summary>
    /// Roof visibility requested by setRenderTop, 1 or 0; distance from the camera can override it
    /// to 1.
    /// </summary>
    protected float mTargetTopAlpha = 1.0f;
    /// <summary>
    /// Colour currently applied; updateTargetColor eases it toward mTargetColor, and animateAlpha
    /// and the shell reuse it with their own alpha.
    /// </summary>
    protected Color mColor = Color.white;
    protected Color mTargetColor = Color.white;
    /// <summary>
    /// Floor emission saved in onPlaced before it is blacked out, restored in onBuilt.
    /// </summary>
    protected Color mOriginalEmissionColor = Color.white;
    /// <summary>
    /// Animation state whose speed onTimeScaleChanged keeps in step with game speed; null when
    /// nothing has been started through the animation methods.
    /// </summary>
    protected AnimationState mCurrentAnimationState = null;

    /// <summary>
    /// Component operating this construction; null makes isUnoperated true for constructions with
    /// the Operate flag.
    /// </summary>
    protected ConstructionComponent mOperatorComponent;
    /// <summary>
    /// Surveying component, kept in step with the Surveyed row by setSurveyorComponent.
    /// </summary>
    protected ConstructionComponent mSurveyorComponent;

    // --------------------------------
    // Static data
    // --------------------------------
    protected static Dictionary<GameObject, Construction> mConstructionDictionary = new Dictionary<GameObject, Construction>();

    /// <summary>
    /// Every live instance in creation order: the constructor adds, destroy removes, and all static
    /// scans and updateAll iterate it.
    /// </summary>
    protected static List<Construction> mConstructions = new List<Construction>();

    /// <summary>
    /// Cleared by destroyAll together with the other registries.
    /// </summary>
    protected static Dictionary<ModuleType, int> mModuleTypes = new Dictionary<ModuleType, int>();

    /// <summary>
    /// Save node held between startDeserializing and endDeserializing so the Loader stages can read
    /// it.
    /// </summary>
    private static XmlNode mXmlNode = null;

    /// <summary>
    /// Scale for oxygen drawn from a richer neighbour per unit of time, before dividing by volume.
    /// </summary>
    protected static float OxygenCirculationFactor = 30.0f;

    /// <summary>
    /// Scale applied to oxygen production, consumption and decreaseOxygen before dividing by
    /// volume.
    /// </summary>
    protected static float OxygenChangeFactor = 0.5f;

    // Events
    static GuiDefinitions.Callback mOnBuiltCallback;

    /// <summary>
    /// Staged loader built by startDeserializing; each deserialize call forwards to runStage.
    /// </summary>
    static Loader mLoader;
    
    // --------------------------------
    // Implementation
    // --------------------------------
    public abstract Vector3 getFloorPosition();

    public abstract Vector3 getRandomWalkablePosition();

    public abstract bool getIdlePosition(out Vector3 position);

    /// <summary>
    /// Every new instance registers itself in both static registries, keyed in the dictionary by
    /// its root object, so find(GameObject) only matches that root and destroy has to undo both.
    /// </summary>
    public Construction()
    {
      // Condition starts at 1 out of 1; setLevels fixes the thresholds the indicator's level
      // queries use.
      mConditionIndicator = new Indicator(StringList.get("condition"), ResourceList.StaticIcons.Condition, IndicatorType.Condition, 1.0f, 1.0f, SignType.Unknown);
      mConditionIndicator.setLevels(0.1f, 0.25f, 0.5f, 0.7f);

      mOxygenIndicator = new Indicator(StringList.get("oxygen"), ResourceList.StaticIcons.Oxygen, IndicatorType.Oxygen);
      mOxygenIndicator.setValue(-1.0f); // Uninitialized

      mObject = new GameObject();
      
      mObject.isStatic = true; // This means objects are immovable, but it also enables Occlusion Culling

      mConstructionDictionary.Add(mObject, this);
      mConstructions.Add(this);
    }

    /// <summary>
    /// Takes a fresh id from IdGenerator; deserialize later overwrites it with the saved id.
    /// </summary>
    protected virtual void init()
    {
      mId = Singleton<IdGenerator>.getInstance().generate();
    }

    /// <summary>
    /// Turns a restored high-priority flag into its description row.
    /// </summary>
    protected virtual void postInit()
    {
      if (mHighPriority)
      {
        mDescriptionItems.add(DescriptionItem.HighPriority);
      }
    }

    /// <summary>
    /// Pushes the dome tint to the whole model through the Tint shader property.
    /// </summary>
    protected void updateTint()
    {
      mModel.setColorPropertyRecursive(ShaderProperty.Tint, Singleton<EnvironmentManager>.getInstance().getDomeTint());
    }

    /// <summary>
    /// Unregisters first so updateAll and the static finders stop seeing it, then tears down
    /// through end and passes this construction to Character.setExterior.
    /// </summary>
    public override void destroy()
    {
      mConstructionDictionary.Remove(mObject);
      mConstructions.Remove(this);

      end();
      Character.setExterior(this);
    }

    /// <summary>
    /// Teardown without unregistering, shared by destroy and destroyAll, which clears the
    /// registries itself afterwards. Nulling mObject makes isDestroyed true, and the static
    /// resetGrid at the end drops every construction's grid so the next update rebuilds them.
    /// </summary>
    public virtual void end()
    {
      base.destroy();

      // Remove all links first since they're in the object hierarchy along with all links
      
      // Copy list so that we can delete links without breaking enumerator
      List<Construction> links = new List<Construction>(mLinks);

      // Each neighbour removes this construction from its own link list.
      foreach (Construction link in links)
      {
        link.removeLink(this);
      }

      UnityEngine.Object.Destroy(mObject);
      mObject = null;
      mGrid = null;

      // Copy list so that we can delete components without breaking enumerator
      List<ConstructionComponent> components = new List<ConstructionComponent>(mComponents);
      for (int i = 0, count = components.Count; i < count; ++i)
      {
        ConstructionComponent component = components[i];
        component.destroy();
      }

      resetGrid();
    }

    /// <summary>
    /// base.serialize appends the element, so LastChild is the node filled here. The keys written
    /// must match the ones deserialize reads.
    /// </summary>
    public override void serialize(XmlNode parent, string name)
    {
      base.serialize(parent, name);

      XmlNode node = parent.LastChild;

      Serialization.serializeFloat(node, "condition", mConditionIndicator.getValue());
      Serialization.serializeFloat(node, "oxygen", mOxygenIndicator.getValue());
      Serialization.serializeInt(node, "id", mId);
      Serialization.serializeVector3(node, "position", mObject.transform.position);
      Serialization.serializeQuaternion(node, "orientation", mObject.transform.localRotation);
      Serialization.serializeBool(node, "enabled", mEnabled);
      Serialization.serializeDouble(node, "time-built", mTimeBuilt);
      Serialization.serializeBool(node, "locked", mLocked);
      Serialization.serializeBool(node, "high-priority", mHighPriority);
      // The components element is written only when there are components; deserialize treats its
      // absence as none.
      if ((mComponents != null) && (mComponents.Count > 0))
      {
        XmlNode componentsNode = Serialization.createNode(node, "components");
        for (int i = 0, count = mComponents.Count; i < count; ++i)
        {
          ConstructionComponent component = mComponents[i];
          component.serialize(componentsNode, "component");
        }
      }
    }

    /// <summary>
    /// Restores transform, id, indicators, flags and build time, then recreates each saved
    /// component through ConstructionComponent.create and appends it to mComponents.
    /// </summary>
    public override void deserialize(XmlNode node)
    {
      base.deserialize(node);

      setPosition(Serialization.deserializeVector3(node["position"]));
      mObject.transform.localRotation = Serialization.deserializeQuaternion(node["orientation"]);
      mId = Serialization.deserializeId(node["id"]);
      // The -1 uninitialized oxygen marker comes back exactly as saved.
      mOxygenIndicator.setValue(Serialization.deserializeFloat(node["oxygen"]));
      mConditionIndicator.setValue(Serialization.deserializeFloat(node["condition"]));
      mEnabled = Serialization.deserializeBool(node["enabled"]);
      mLocked = Serialization.deserializeBool(node["locked"]);
      mHighPriority = Serialization.deserializeBool(node["high-priority"]);
      mTimeBuilt = Serialization.deserializeDouble(node["time-built"]);

      // Deserialize components
      XmlNode componentsNode = node["components"];
      if (componentsNode != null)
      {
        foreach (XmlNode componentNode in componentsNode.ChildNodes)
        {
          ConstructionComponent component = ConstructionComponent.create(this, componentNode);
          mComponents.Add(component);
        }
      }
    }

    /// <summary>
    /// After the base change the grid balance is recalculated, signs and resource rows refresh here
    /// and on each component, and each link that is a Connection re-checks its own enabled state.
    /// </summary>
    public override void setEnabled(bool enabled)
    {
      base.setEnabled(enabled);

      if (mGrid != null)
      {
        mGrid.calculateBalance();
      }

      updateWarnings();
      updateGenerationDescriptions();

      for (int i = 0; i < mComponents.Count; i++)
      {
        mComponents[i].updateWarnings();
      }

      for (int i = 0; i < mLinks.Count; i++)
      {
        var link = mLinks[i] as Connection;
        if (link != null)
          link.checkEnabled();
      }
    }

    /// <summary>
    /// Refreshes the power, water and oxygen rows together after a change that affects generation.
    /// </summary>
    void updateGenerationDescriptions()
    {
      updatePowerDescription();
      updateWaterDescription();
      updateOxygenDescription();
    }

    public override GameObject getGameObject()
    {
      return mObject;
    }

    public override GameObject getSelectionModel()
    {
      return mModel;
    }

    public override int getId()
    {
      return mId;
    }

    public override string getName()
    {
      return "Construction";
    }

    public override Texture2D getIcon()
    {
      return null;
    }

    /// <summary>
    /// Oxygen goes first; a built construction without a grid then triggers the static
    /// calculateGrid over all constructions, followed by components, light, roof fade and colour
    /// easing.
    /// </summary>
    public virtual void update(float timeStep, long frameIndex)
    {
      updateOxygen(timeStep);

      if (mGrid == null && isBuilt())
      {
        calculateGrid();
      }

      // The count is read once, so components added during the loop wait for the next call.
      for (int i = mComponents.Count, j = 0; j < i; ++j)
      {
        mComponents[j].update(timeStep);
      }

      updateLight(timeStep);
      updateTopRender(timeStep);
      updateTargetColor(timeStep);
    }

    /// <summary>
    /// Runs on one frame in 64 with a time step 64 times larger (see updateAll). Built time
    /// accumulates, an impact lock lifts, signs and rows refresh, components tick, and grid
    /// indicators update last.
    /// </summary>
    public override void tick(float timeStep)
    {
      base.tick(timeStep);

      if (isBuilt())
      {
        mTimeBuilt += timeStep;
      }

      // Unlocks once getLevel() is above zero, so the lock set by onImpact lasts until the
      // condition is raised.
      if (mLocked && mConditionIndicator.getLevel() > 0)
      {
        setLocked(false);
      }

      updateWarnings();
      updateDescriptionItems();

      for (int i = mComponents.Count, j = 0; j < i; ++j)
      {
        ConstructionComponent component = mComponents[j];
        component.tick(timeStep);
      }

      updateGridIndicators();
    }

    public Indicator getPowerGridIndicator()
    {
      return mPowerGridIndicator;
    }

    public Indicator getWaterGridIndicator()
    {
      return mWaterGridIndicator;
    }

    public virtual bool isVital()
    {
      return false;
    }

    /// <summary>
    /// Value shows grid consumption and maximum shows grid generation; the name is reset from
    /// StringList each time.
    /// </summary>
    void updateGridIndicators()
    {
      if (mPowerGridIndicator != null && mGrid != null)
      {
        mPowerGridIndicator.setName(StringList.get("power_grid"));
        mPowerGridIndicator.setValue(mGrid.getConsumption(GridResource.Power));
        mPowerGridIndicator.setMax(mGrid.getGeneration(GridResource.Power));
      }

      if (mWaterGridIndicator != null && mGrid != null)
      {
        mWaterGridIndicator.setName(StringList.get("water_grid"));
        mWaterGridIndicator.setValue(mGrid.getConsumption(GridResource.Water));
        mWaterGridIndicator.setMax(mGrid.getGeneration(GridResource.Water));
      }
    }

    /// <summary>
    /// True only for constructions with the Operate flag and no operator component.
    /// </summary>
    public bool isUnoperated()
    {
      return hasFlag((int) ConstructionFlags.Operate) && mOperatorComponent == null;
    }

    public bool isSurveyed()
    {
      return (mSurveyorComponent != null);
    }

    /// <summary>
    /// Fails when unoperated. An airlock-needing construction also needs a built interior link that
    /// is not extremely damaged. After that it must be built, powered, enabled and not extremely
    /// damaged.
    /// </summary>
    public bool isOperational()
    {
      if (isUnoperated())
      {
        return false;
      }

      if (hasFlag((int) ConstructionFlags.NeedsAirlock))
      {
        // If construction needs an airlock, check whether it has any links to interior constructions
        bool linkedToInteriorConstruction = false;
        for (int i = 0; i < mLinks.Count; ++i)
        {
          Construction construction = mLinks[i];
          if (construction.getLocation() == Location.Interior && !construction.isExtremelyDamaged() && construction.isBuilt())
          {
            linkedToInteriorConstruction = true;
            break;
          }
        }
        if (!linkedToInteriorConstruction)
        {
          return false;
        }
      }

      return isBuilt() && mPower && mEnabled && !mConditionIndicator.isExtremelyLow();
    }

    public bool isExtremelyDamaged()
    {
      return mConditionIndicator.isExtremelyLow();
    }

    /// <summary>
    /// The Unoperated row is only added or removed while operational and flagged Operate; otherwise
    /// it is left as it was.
    /// </summary>
    public void updateDescriptionItems()
    {
      if (isOperational() && hasFlag((int) ConstructionFlags.Operate))
      {
        if (mOperatorComponent != null)
        {
          if (mDescriptionItems.contains(DescriptionItem.Unoperated))
          {
            mDescriptionItems.remove(DescriptionItem.Unoperated);
          }
        }
        else
        {
          if (!mDescriptionItems.contains(DescriptionItem.Unoperated))
          {
            mDescriptionItems.add(DescriptionItem.Unoperated);
          }
        }
      }
    }

    /// <summary>
    /// Null removes the Surveyed row; any component adds it once.
    /// </summary>
    public void setSurveyorComponent(ConstructionComponent surveyorComponent)
    {
      mSurveyorComponent = surveyorComponent;

      if (mSurveyorComponent != null)
      {
        if (!mDescriptionItems.contains(DescriptionItem.Surveyed))
        {
          mDescriptionItems.add(DescriptionItem.Surveyed);
        }
      }
      else
      {
        if (mDescriptionItems.contains(DescriptionItem.Surveyed))
        {
          mDescriptionItems.remove(DescriptionItem.Surveyed);
        }
      }
    }

    /// <summary>
    /// Built constructions that may show warnings (see canDisplayWarnings) get each sign
    /// re-evaluated, or only the Disabled sign when disabled; when warnings can't show, all signs
    /// are cleared. Unbuilt constructions only toggle the high-priority sign.
    /// </summary>
    public void updateWarnings()
    {
      if (isBuilt())
      {
        if (canDisplayWarnings())
        {
          if (mEnabled)
          {
            if (hasFlag((int) ConstructionFlags.Operate))
            {
              if (mOperatorComponent != null)
              {
                setSignDisabled(SignType.Unoperated);
              }
              else
              {
                setSignEnabled(SignType.Unoperated, Sign.Severity.Low);
              }
            }

            setSignDisabled(SignType.Disabled);

            updateSign(mConditionIndicator, SignType.Condition);

            // Critical only for consumers, meaning negative maximum generation, that have a grid
            // but no power; without a grid the sign stays off.
            if (!mPower && mGrid != null && getMaxPowerGeneration() < 0)
            {
              setSignEnabled(SignType.Power, Sign.Severity.Critical);
            }
            else
            {
              setSignDisabled(SignType.Power);
            }

            // While locked, the high-priority sign is left unchanged and only the locked sign is
            // shown.
            if (mLocked)
            {
              setSignEnabled(SignType.Locked, Sign.Severity.Low);
            }
            else
            {
              setSignDisabled(SignType.Locked);

              if (mHighPriority)
              {
                setSignEnabled(SignType.HighPriority, Sign.Severity.Low);
              }
              else
              {
                setSignDisabled(SignType.HighPriority);
              }
            }

            // Water sign for consumers only. Once shown it stays until water returns, and it first
            // appears only when a grid exists.
            if (getWaterGeneration() < 0)
            {
              if (hasSign(SignType.Water))
              {
                if (mHasWater)
                {
                  setSignDisabled(SignType.Water);
                }
              }
              else
              {
                if (!mHasWater && mGrid != null)
                {
                  setSignEnabled(SignType.Water, Sign.Severity.Critical);
                }
              }
            }

            // Severity follows the oxygen indicator. A message is posted only when the sign first
            // appears, not while it stays.
            if (requiresOxygen())
            {
              if (hasSign(SignType.Oxygen))
              {
                if (!mOxygenIndicator.isLow())
                {
                  setSignDisabled(SignType.Oxygen);
                }
                else
                {
                  setSignEnabled(SignType.Oxygen, mOxygenIndicator.getSignSeverity());
                }
              }
              else
              {
                if (mOxygenIndicator.isLow())
                {
                  // shouldDisplayWarningMessages repeats the time and Module tests and adds the
                  // built interior link requirement.
                  if (mTimeBuilt > MessageTimeThreshold && this is Module && shouldDisplayWarningMessages())
                  {
                    Message message = new Message(StringList.get("message_structure_no_oxygen", getName()), ResourceList.StaticIcons.OxygenConsumption, this, (int) MessageType.Science);
                    message.setCondensedMessage(Message.StructuresNoOxygen);
                    Singleton<MessageLog>.getInstance().addMessage(message);
                  }
                  setSignEnabled(SignType.Oxygen, mOxygenIndicator.getSignSeverity());
                }
              }
            }
          }
          else
          {
            setSingleSignEnabled(SignType.Disabled, Sign.Severity.Critical);
          }
        }
        else
        {
          clearSigns();
        }

        // The colour target is refreshed on every call so it eases toward the state calculateColor
        // picks.
        setColor(calculateColor());
      }
      else
      {
        if (mHighPriority)
        {
          setSignEnabled(SignType.HighPriority, Sign.Severity.Low);
        }
        else
        {
          setSignDisabled(SignType.HighPriority);
        }
      }
    }

    /// <summary>
    /// Consumption in volume units, scaled by OxygenChangeFactor and divided by volume. Example: 4
    /// units in volume 10 lower the level by 4 * 0.5 / 10 = 0.2. Ignored until the level is
    /// initialized.
    /// </summary>
    public void decreaseOxygen(float oxygenVolume)
    {
      if (mOxygenIndicator.isValidValue())
      {
        mOxygenIndicator.decrease(oxygenVolume * OxygenChangeFactor / getVolume());
      }
    }

    /// <summary>
    /// Runs only for built interior constructions. Damage drains 0.5 per unit of time, oxygen flows
    /// in from richer links, and own generation or consumption applies only while operational.
    /// </summary>
    void updateOxygen(float timeStep)
    {
      if (requiresOxygen())
      {
        float volume = getVolume();
        
        // Initialize oxygen level of first construction placed
        if (!mOxygenIndicator.isValidValue())
        {
          mOxygenIndicator.setValue(0.0f);
        }

        // Drain oxygen if extremely damaged
        if (isExtremelyDamaged())
        {
          mOxygenIndicator.decrease(0.5f * timeStep);
        }

        // Exchange oxygen with all neighbors
        if (!mLocked)
        {
          // Each side only pulls from richer neighbours, so flow between two linked constructions
          // happens in the poorer one's update; a lock on either side stops it.
          for (int i = mLinks.Count, j = 0; j < i; ++j)
          {
            Construction link = mLinks[j];
            if (link.mOxygenIndicator.isValidValue() && !link.isLocked())
            {
              float otherIndicatorValue = link.mOxygenIndicator.getValue();
              float otherVolume = link.getVolume();
              // Flow needs the source above 0.1 and above this level; the multiplier is ten times
              // the gap, capped at 1. Example: source 0.8, this 0.75, time step 0.1 give
              // multiplier 0.5 and change 0.1 * 30 * 0.8 * 0.5 = 1.2, so the source loses 1.2 over
              // its volume and this gains 1.2 over its own.
              if (otherIndicatorValue > 0.1f && otherIndicatorValue > mOxygenIndicator.getValue())
              {
                float multiplier = Mathf.Min((otherIndicatorValue - mOxygenIndicator.getValue()) * 10.0f, 1.0f);
                float change = timeStep * OxygenCirculationFactor * otherIndicatorValue * multiplier;
                link.mOxygenIndicator.decrease(change / otherVolume);
                mOxygenIndicator.increase(change / volume);
              }
            }
          }
        }

        // Example: generation 20, time step 0.1 and volume 50 raise the level by 0.5 * 20 * 0.1 /
        // 50 = 0.02; negative generation lowers it the same way.
        if (isOperational())
        {
          int oxygenGeneration = getOxygenGeneration();
          if (oxygenGeneration > 0)
          {
            mOxygenIndicator.increase(OxygenChangeFactor * oxygenGeneration * timeStep / volume);
          }
          else if (oxygenGeneration < 0)
          {
            mOxygenIndicator.decrease(OxygenChangeFactor * -oxygenGeneration * timeStep / volume);
          }
        }
      }
    }

    public virtual float distanceTo(Vector3 position)
    {
      return (mObject.transform.position - position).magnitude;
    }

    public override bool isDestroyed()
    {
      return (mObject == null);
    }

    /// <summary>
    /// Deletion is always offered; the button is disabled for constructions Grid reports as
    /// splitters.
    /// </summary>
    public override bool isDeleteable(out bool buttonEnabled)
    {
      buttonEnabled = !Grid.isSplitterConstruction(this);
      return true;
    }

    /// <summary>
    /// Needs the construction built and not extremely damaged plus a built link; interior
    /// constructions need a built interior link.
    /// </summary>
    public override bool isActionMenuEnabled()
    {
      if (isExtremelyDamaged())
      {
        return false;
      }

      if (getLocation() == Location.Interior)
      {
        return isBuilt() && anyBuiltInteriorLinks();
      }
      else
      {
        return isBuilt() && anyBuiltLinks();
      }
    }

    public List<ConstructionComponent> getComponents()
    {
      return mComponents;
    }

    public int getComponentCount()
    {
      return mComponents.Count;
    }

    public ConstructionComponent getComponent(int i)
    {
      return mComponents[i];
    }

    /// <summary>
    /// Shows only floors while waiting to be built, saves the floor emission and blacks it out, and
    /// snaps the colour to ColorUnderConstruction.
    /// </summary>
    public override void onPlaced()
    {
      base.onPlaced();

      hideAllButFloors(mModel);

      if (mObjectFloor != null && mObjectFloor.hasProperty(ShaderProperty.EmissionColor))
      {
        mOriginalEmissionColor = mObjectFloor.getFirstMaterial().GetColor(ShaderProperty.EmissionColor);
        mObjectFloor.setColorPropertyRecursive(ShaderProperty.EmissionColor, Color.black);
      }

      setColor(ColorUnderConstruction, true);
    }

    /// <summary>
    /// Children tagged DomeFloor keep their visibility; every other child is hidden with its whole
    /// subtree.
    /// </summary>
    void hideAllButFloors(GameObject gameObject)
    {
      // Hide model if not floor
      foreach (Transform child in gameObject.transform)
      {
        if (!child.gameObject.CompareTag("DomeFloor"))
        {
          child.gameObject.setVisibleRecursive(false);
          hideAllButFloors(child.gameObject);
        }
      }
    }

    /// <summary>
    /// Tasks are rebuilt when missing or when progress is zero, so a restart from scratch re-reads
    /// the model while partial progress keeps the current piece.
    /// </summary>
    public override void startBuilding()
    {
      if (mBuildTasks == null || mBuildProgress.getValue() == 0.0f)
      {
        initBuildtasks();
      }

      base.startBuilding();
    }

    /// <summary>
    /// Orders the pieces as base, static, opaque, translucent, static translucent and mobile parts,
    /// then up to three prop tasks. Props are grouped into three interleaved lanes by index modulo
    /// 3.
    /// </summary>
    void initBuildtasks()
    {
      mBuildTasks = new List<BuildTask>();
      mCurrentBuildTask = 0;
      addBuildTask(mModel.findTaggedObject("DomeBase"));
      addBuildTask(mModel.findTaggedObject("DomeStatic"));
      addBuildTask(mModel.findTaggedObject("DomeOpaque"));
      addBuildTask(mModel.findTaggedObject("DomeTranslucent"));
      addBuildTask(mModel.findTaggedObject("DomeStaticTranslucent"));
      addBuildTask(mModel.findTaggedObject("DomeMobile"));
      List<GameObject> propObjects = mModel.findTaggedObjects("DomeProp");
      if (propObjects.Count > 0)
      {
        // See if there's an object in the front
        for (int i = 0; i < propObjects.Count; i += 3)
        {
          // In each lane the first prop addBuildTask accepts becomes the task and every later prop
          // of that lane rises with it as a secondary object. Example: with seven props, lane 0
          // holds 0, 3 and 6; if 0 is accepted, 3 and 6 follow it. Secondary objects skip
          // addBuildTask's checks.
          BuildTask buildTask = addBuildTask(propObjects[i]);
          if (buildTask != null)
          {
            for (int j = i + 3; j < propObjects.Count; j += 3)
            {
              buildTask.addSecondaryObject(propObjects[j]);
            }
            break;
          }
        }
      }
      if (propObjects.Count > 1)
      {
        // See if there's an object to the left
        for (int i = 1; i < propObjects.Count; i += 3)
        {
          BuildTask buildTask = addBuildTask(propObjects[i]);
          if (buildTask != null)
          {
            for (int j = i + 3; j < propObjects.Count; j += 3)
            {
              buildTask.addSecondaryObject(propObjects[j]);
            }
            break;
          }
        }
      }
      if (propObjects.Count > 2)
      {
        // See if there's an object in the rear
        for (int i = 2; i < propObjects.Count; i += 3)
        {
          BuildTask buildTask = addBuildTask(propObjects[i]);
          if (buildTask != null)
          {
            for (int j = i + 3; j < propObjects.Count; j += 3)
            {
              buildTask.addSecondaryObject(propObjects[j]);
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// Only active objects that are direct children of mModel become tasks; anything else,
    /// including a null from findTaggedObject, is skipped and null returned.
    /// </summary>
    BuildTask addBuildTask(GameObject gameObject)
    {
      if (gameObject != null && gameObject.activeSelf && gameObject.transform.parent == mModel.transform)
      {
        BuildTask buildTask = new BuildTask(gameObject);
        mBuildTasks.Add(buildTask);
        return buildTask;
      }
      return null;
    }

    /// <summary>
    /// Indicators are added only now, so unbuilt constructions show none. resetGrid clears every
    /// grid so the next update recalculates them, lights start on at night, and an extremely
    /// damaged building keeps its shell hidden.
    /// </summary>
    public override void onBuilt()
    {
      base.onBuilt();

      mModel.setVisibleRecursive(true);

      mIndicators.Add(mConditionIndicator);
      mIndicators.Add(mOxygenIndicator);

      updateWarnings();
      resetGrid();
      mLightEnabled = !Singleton<EnvironmentManager>.getInstance().isDay();

      if (isExtremelyDamaged() && mObjectTranslucent != null)
      {
        mObjectTranslucent.SetActive(false);
      }

      if (mObjectFloor != null && mObjectFloor.hasProperty(ShaderProperty.EmissionColor))
      {
        mObjectFloor.setColorPropertyRecursive(ShaderProperty.EmissionColor, mOriginalEmissionColor);
      }

      setColor(this.calculateColor());
      
      // Free any memory held by build tasks
      mBuildTasks = null;

      // setOnBuiltCallback must have been called before any construction finishes.
      mOnBuiltCallback(this);
    }

    /// <summary>
    /// Plays the model's default clip at the time-scaled speed or, when value is false, freezes it
    /// with speed 0 instead of stopping it. Clearing mCurrentAnimationState first keeps
    /// onTimeScaleChanged from speeding a frozen clip up again.
    /// </summary>
    protected void playDefaultAnimation(bool value, WrapMode wrapMode)
    {
      mCurrentAnimationState = null;

      if (mModel != null)
      {
        Animation animation = mModel.GetComponent<Animation>();
        if (animation != null)
        {
          string defaultAnimation = animation.clip.name;
          if (value)
          {
            mCurrentAnimationState = animation[defaultAnimation];
            mCurrentAnimationState.speed = getAnimationSpeed();
            mCurrentAnimationState.wrapMode = wrapMode;
            if (!animation.isPlaying)
            {
              animation.Play(defaultAnimation);
            }
          }
          else
          {
            AnimationState state = animation[defaultAnimation];
            state.speed = 0.0f;
          }
        }
      }
    }

    /// <summary>
    /// Cross-fades to a named clip at the time-scaled speed times speed; an unknown name only logs
    /// a warning. The wrap mode is set on the whole Animation component.
    /// </summary>
    public void playAnimation(string name, WrapMode wrapMode, float speed = 1.0f)
    {
      Animation animation = mModel.GetComponent<Animation>();
      AnimationState state = animation[name];
      if (state != null)
      {
        animation.wrapMode = wrapMode;
        mCurrentAnimationState = animation[name];
        mCurrentAnimationState.speed = getAnimationSpeed() * speed;
        animation.CrossFade(name);
      }
      else
      {
        Debug.LogWarning("Could not find animation: " + name + " in model " + mModel.name);
      }
    }

    /// <summary>
    /// A quarter of the reduced time scale, so animations follow game speed.
    /// </summary>
    public virtual float getAnimationSpeed()
    {
      return Singleton<TimeManager>.getInstance().getReducedTimeScale() * 0.25f;
    }

    /// <summary>
    /// Sinks the piece below its original position by scale * (1 - progress). Example: scale 4 and
    /// progress 0.25 put it 3 units down; progress 1 restores it.
    /// </summary>
    void translateBuildObject(GameObject gameObject, Vector3 originalPosition, float progress, float scale)
    {
      gameObject.setVisibleRecursive(true);
      gameObject.transform.localPosition = new Vector3(0.0f, -scale * (1.0f - progress), 0.0f) + originalPosition;
    }

    /// <summary>
    /// Animates the current piece from the overall build progress, then defers to the base, which
    /// returns the result.
    /// </summary>
    public override bool updateBuild(float timeStep)
    {
      float oldProgress = mBuildProgress.getValue();

      // Clears high priority on every build step, which also refreshes its row and signs.
      setHighPriority(false);

      if (mBuildTasks != null && mCurrentBuildTask < mBuildTasks.Count)
      {
        BuildTask task = mBuildTasks[mCurrentBuildTask];
        if (task.getGameObject().activeSelf)
        {
          // Each piece owns an equal slice of the 0 to 1 progress, looked ahead by timeStep * 0.4.
          // Example: 4 pieces give slices of 0.25; at progress 0.3 on piece 1 with no time passed,
          // piece progress is (0.3 - 0.25) / 0.25 = 0.2. The piece's scale is twice its vertical
          // extent.
          float inverseCount = 1.0f / mBuildTasks.Count;

          // Update progress of this building task
          float progress = Mathf.Clamp01((oldProgress + timeStep * 0.4f - mCurrentBuildTask * inverseCount) / inverseCount);

          // Update current object
          float scale = task.getExtents().y * 2.0f;
          GameObject taskGameObject = task.getGameObject();
          // Translucent pieces fade in through the shell's alpha; everything else, with its
          // secondary props, rises from below.
          if (taskGameObject.CompareTag("DomeTranslucent") || taskGameObject.CompareTag("DomeStaticTranslucent"))
          {
            animateAlpha(mObjectTranslucent, progress);
          }
          else
          {
            translateBuildObject(taskGameObject, task.getOriginalPosition(), progress, scale);

            for (int i = 0; i < task.getSecondaryObjectCount(); i++)
            {
              translateBuildObject(task.getSecondaryObject(i), task.getOriginalPosition(), progress, scale);
            }
          }

          // A finished piece moves the index on; the next call starts on the following piece.
          if (progress >= 1.0f)
          {
            mCurrentBuildTask++;
          }
        }
        else
        {
          // Inactive pieces are skipped immediately.
          mCurrentBuildTask++;
        }
      }

      return base.updateBuild(timeStep);
    }

    /// <summary>
    /// Shows the object, sets its colour to mColor with alpha equal to the clamped progress, and
    /// resets its local position to zero.
    /// </summary>
    public void animateAlpha(GameObject gameObject, float progress)
    {
      if (gameObject != null)
      {
        gameObject.setVisibleRecursive(true);
        Color color = mColor;
        color.a = Mathf.Clamp01(progress);
        gameObject.setColorRecursive(color);
        gameObject.transform.localPosition = Vector3.zero;
      }
    }

    public virtual float getVolume()
    {
      return 0.0f;
    }

    public override float getHeight()
    {
      return getRadius();
    }

    public virtual float getLongRadius()
    {
      return getRadius();
    }

    /// <summary>
    /// Sets the target that updateTargetColor eases toward; immediate also applies it now. Built
    /// models get the same extra argument that the easing passes, unbuilt ones the plain overload.
    /// </summary>
    public override void setColor(Color color, bool immediate = false)
    {
      mTargetColor = color;
      if (immediate)
      {
        mColor = color;
        
        // Apply color immediately
        if (isBuilt())
        {
          mModel.setColorRecursive(color, 0x00403800);
        }
        else
        {
          mModel.setColorRecursive(color);
        }
      }
    }

    /// <summary>
    /// Only built interior constructions take part in oxygen.
    /// </summary>
    public bool requiresOxygen()
    {
      return getLocation() == Location.Interior && isBuilt();
    }

    /// <summary>
    /// The generation and storage getters return 0 here. A negative value marks a consumer, which
    /// warnings, colour and descriptions rely on.
    /// </summary>
    public virtual int getPowerGeneration()
    {
      return 0;
    }

    public virtual int getWaterGeneration()
    {
      return 0;
    }

    public virtual int getMaxWaterGeneration()
    {
      return 0;
    }

    public virtual int getMaxPowerGeneration()
    {
      return 0;
    }

    public virtual int getPowerCollection()
    {
      return 0;
    }

    public virtual int getOxygenGeneration()
    {
      return 0;
    }

    public virtual int getPowerStorageCapacity()
    {
      return 0;
    }

    public virtual int getWaterStorageCapacity()
    {
      return 0;
    }

    public virtual int getStoredPower()
    {
      return 0;
    }

    public virtual int getStoredWater()
    {
      return 0;
    }

    public virtual void storePower(float amount)
    {
      // Do nothing
    }

    public override Vector3 getPosition()
    {
      return mObject.transform.position;
    }

    /// <summary>
    /// Moves the root object; deserialize uses it to restore position.
    /// </summary>
    public void setPosition(Vector3 position)
    {
      mObject.transform.position = position;
    }

    public virtual bool isLinkable()
    {
      return true;
    }

    /// <summary>
    /// Sets only the target; updateTopRender steps mTopAlpha toward it over time.
    /// </summary>
    public void setRenderTop(bool renderTop)
    {
      mTargetTopAlpha = renderTop ? 1.0f : 0.0f;
    }

    /// <summary>
    /// Warnings show only for built Modules whose roof is fully shown, or which are exterior.
    /// </summary>
    bool canDisplayWarnings()
    {
      return (mTopAlpha == 1.0f || getLocation() == Location.Exterior) && isBuilt() && this is Module;
    }

    public bool isTopOn()
    {
      return mTopAlpha == 1.0f;
    }

    /// <summary>
    /// For built, not extremely damaged constructions, steps roof visibility by 2 per unit of time
    /// toward the target. force runs a step even when already at the target.
    /// </summary>
    protected void updateTopRender(float timeStep, bool force = false)
    {
      if (mState == BuildableState.Built && !isExtremelyDamaged())
      {
        float newTarget = mTargetTopAlpha;

        Vector3 toCamera = CameraManager.getInstance().getPosition() - getPosition();
        toCamera.y = 0.0f;
        // Horizontal distance only, since y is zeroed. Beyond the threshold the roof is forced on;
        // quality factors below 1 shrink it, so factor 0.5 gives 45.
        float threshold = 90.0f;
        float layerDistanceFactor = ExtraQualitySettings.getQualityLevelSettings().LayerDistanceFactor;
        if (layerDistanceFactor < 1.0f)
        {
          threshold *= layerDistanceFactor;
        }
        if (toCamera.sqrMagnitude > threshold * threshold)
        {
          newTarget = 1.0f;
        }

        if (mTopAlpha != newTarget || force)
        {
          float targetSign = Mathf.Sign(newTarget - mTopAlpha);
          // Read before the step, so lock visibility refreshes when a fade starts from either end.
          bool isLimit = mTopAlpha == 1.0f || mTopAlpha == 0.0f;
          mTopAlpha = Mathf.Clamp01(mTopAlpha + targetSign * timeStep * 2.0f);
          bool topVisible = mTopAlpha > 0.0f;

          if (mObjectOpaque != null)
          {
            // The opaque roof stays on until a fade-out drops below 0.85 and comes back once a
            // fade-in passes 0.15.
            mObjectOpaque.SetActive(targetSign < 0.0f && mTopAlpha > 0.85f || targetSign > 0.0f && mTopAlpha > 0.15f);
          }
          // Only shells tagged DomeTranslucent fade; static translucent shells keep their alpha.
          if (mObjectTranslucent != null && mObjectTranslucent.CompareTag("DomeTranslucent"))
          {
            mObjectTranslucent.SetActive(topVisible);
            if (topVisible)
            {
              Color translucentColor = mColor;
              translucentColor.a = mTopAlpha;
              mObjectTranslucent.setColorRecursive(translucentColor);
            }
          }

          if (isLimit)
          {
            updateLockVisibility();
          }

          // At either end warnings re-evaluate, because canDisplayWarnings depends on a fully
          // shown roof, and selection outlines refresh.
          if (mTopAlpha == 0.0f || mTopAlpha == 1.0f)
          {
            updateWarnings();
            if (isSelected() && getSelectionModel() != null)
            {
              Selection.refreshOutlines();
            }
          }
        }
      }
    }

    /// <summary>
    /// Messages need a Module with a built interior link that has been built longer than
    /// MessageTimeThreshold.
    /// </summary>
    public bool shouldDisplayWarningMessages()
    {
      return this is Module && anyBuiltInteriorLinks() && mTimeBuilt > MessageTimeThreshold;
    }

    /// <summary>
    /// Moves each RGB channel by 2 per unit of time toward the target and snaps once all are within
    /// twice the step. Example: step 0.2 snaps within 0.4. Mathf.Sign returns 1 for zero, so a
    /// channel already at its target steps upward until the snap.
    /// </summary>
    void updateTargetColor(float timeStep)
    {
      if (mTargetColor != mColor && mModel != null)
      {
        Vector3 colorSign = new Vector3(Mathf.Sign(mTargetColor.r - mColor.r), Mathf.Sign(mTargetColor.g - mColor.g), Mathf.Sign(mTargetColor.b - mColor.b));
        float change = timeStep * 2.0f;
        mColor.r += colorSign.x * change;
        mColor.g += colorSign.y * change;
        mColor.b += colorSign.z * change;

        float limits = change * 2.0f;
        if (Mathf.Abs(mColor.r - mTargetColor.r) <= limits &&
          Mathf.Abs(mColor.g - mTargetColor.g) <= limits &&
          Mathf.Abs(mColor.b - mTargetColor.b) <= limits)
        {
          mColor = mTargetColor;
        }

        mModel.setColorRecursive(mColor, 0x00403800);

        // The shell is coloured with mTopAlpha as its alpha, except static translucent shells.
        if (mObjectTranslucent != null && !mObjectTranslucent.CompareTag("DomeStaticTranslucent"))
        {
          mObjectTranslucent.setColorRecursive(new Color(mColor.r, mColor.g, mColor.b, mTopAlpha));
        }
      }
    }

    public virtual void updateLockVisibility()
    {
    }

    public override void setSelected(bool selected)
    {
      base.setSelected(selected);
    }

    /// <summary>
    /// Checks in order: extremely damaged, unbuilt, unpowered consumer, waterless water consumer,
    /// low oxygen; otherwise normal.
    /// </summary>
    public Color calculateColor()
    {
      Color color;
      if (isExtremelyDamaged())
      {
        color = ColorPowerOff;
      }
      else
      {
        if (!isBuilt())
        {
          color = ColorUnderConstruction;
        }
        else
        {
          if (!mPower && getMaxPowerGeneration() < 0)
          {
            color = ColorPowerOff;
          }
          else
          {
            if (!mHasWater && getMaxWaterGeneration() < 0)
            {
              color = ColorNoWater;
            }
            else
            {
              if (mOxygenIndicator.isLow())
              {
                color = ColorLowOxygen;
              }
              else
              {
                color = ColorNormal;
              }
            }
          }
        }
      }
      return color;
    }

    /// <summary>
    /// Acts only on a real change, refreshing rows and retargeting colour; signs wait for
    /// updateWarnings.
    /// </summary>
    public void setPower(bool power)
    {
      if (power != mPower)
      {
        mPower = power;
        updateGenerationDescriptions();
        setColor(calculateColor());
      }
    }

    /// <summary>
    /// Only interior constructions lock; a change refreshes signs at once.
    /// </summary>
    public virtual void setLocked(bool locked)
    {
      if (getLocation() == Location.Interior && locked != mLocked)
      {
        mLocked = locked;
        updateWarnings();
      }
    }

    public bool isPowered()
    {
      return mPower;
    }

    /// <summary>
    /// Acts only on a change, refreshing the oxygen row and the colour.
    /// </summary>
    public void setHasWater(bool hasWater)
    {
      if (hasWater != mHasWater)
      {
        mHasWater = hasWater;
        updateOxygenDescription();
        setColor(calculateColor());
      }
    }

    public bool hasWater()
    {
      return mHasWater;
    }

    /// <summary>
    /// Runs even when unchanged, adding or removing the row and refreshing signs here and on every
    /// component.
    /// </summary>
    public void setHighPriority(bool highPriority)
    {
      mHighPriority = highPriority;
      if (highPriority)
      {
        mDescriptionItems.add(DescriptionItem.HighPriority);
      }
      else
      {
        mDescriptionItems.remove(DescriptionItem.HighPriority);
      }
      updateWarnings();

      for (int i = 0; i < mComponents.Count; i++)
      {
        mComponents[i].updateWarnings();
      }
    }

    public override bool isHighPriority()
    {
      return mHighPriority;
    }

    public void setGrid(Grid grid)
    {
      mGrid = grid;
    }

    public Grid getGrid()
    {
      return mGrid;
    }

    public List<Construction> getLinks()
    {
      return mLinks;
    }

    public int getLinkCount()
    {
      return mLinks.Count;
    }

    public Construction getLink(int index)
    {
      return mLinks[index];
    }

    /// <summary>
    /// True when otherConstruction is a link of one of this construction's links, that is two hops
    /// away.
    /// </summary>
    public bool isLinkedTo(Construction otherConstruction)
    {
      for (int i = 0; i < mLinks.Count; ++i)
      {
        Construction link = mLinks[i];
        for (int j = 0, count = link.getLinkCount(); j < count; ++j)
        {
          if (link.getLink(j) == otherConstruction)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Only this side's list changes.
    /// </summary>
    public void addLink(Connection link)
    {
      mLinks.Add(link);
    }

    /// <summary>
    /// A construction not in the list only logs a warning.
    /// </summary>
    public virtual void removeLink(Construction construction)
    {
      if (!mLinks.Remove(construction))
      {
        Debug.LogWarning("Construction " + construction.getName() + " could not be removed from " + getName());
      }
    }

    /// <summary>
    /// No flags by default; overrides answer for their own type.
    /// </summary>
    public virtual bool hasFlag(int flag)
    {
      return false;
    }

    public void addComponent(ConstructionComponent component)
    {
      mComponents.Add(component);
    }

    /// <summary>
    /// Rebalances the grid and refreshes the power and water rows once the component is gone.
    /// </summary>
    public void removeComponent(ConstructionComponent component)
    {
      mComponents.Remove(component);

      if (mGrid != null)
      {
        mGrid.calculateBalance();
      }

      updatePowerDescription();
      updateWaterDescription();
    }

    /// <summary>
    /// Without a grid nothing is refreshed.
    /// </summary>
    public void onComponentBuilt()
    {
      if (mGrid != null)
      {
        mGrid.calculateBalance();
        updatePowerDescription();
        updateWaterDescription();
      }
    }

    /// <summary>
    /// Needs an initialized level that is not very low; isSurvivable also passes characters that
    /// need no oxygen.
    /// </summary>
    public bool isBreathable()
    {
      return mOxygenIndicator.isValidValue() && !mOxygenIndicator.isVeryLow();
    }

    public override bool isSurvivable(Character character)
    {
      return isBreathable() || !character.requiresOxygen();
    }

    /// <summary>
    /// A row only for generators or collectors; a grid indicator for positive generators and any
    /// power storage, even with zero generation.
    /// </summary>
    protected void initPowerDescription(float powerGeneration, float powerCollection)
    {
      bool powerStorageConstruction = getPowerStorageCapacity() > 0;

      if (powerGeneration != 0.0f || powerCollection != 0.0f || powerStorageConstruction)
      {
        if (powerGeneration != 0.0f || powerCollection != 0.0f)
        {
          mPowerDescriptionItem = new DescriptionItem();
          mDescriptionItems.add(mPowerDescriptionItem);
        }

        if (powerGeneration > 0.0f || powerStorageConstruction)
        {
          mPowerGridIndicator = new Indicator(StringList.get("power_grid"), ResourceList.StaticIcons.PowerGrid, IndicatorType.PowerGrid);
          mIndicators.Add(mPowerGridIndicator);
        }

        updatePowerDescription();
      }
    }

    /// <summary>
    /// Shows collection when it is positive, else generation over maximum when the maximum is zero
    /// or more, else consumption as a positive number with a component share when built, enabled
    /// components consume. Example: generation -20 shows 20.
    /// </summary>
    public void updatePowerDescription()
    {
      if (mPowerDescriptionItem != null)
      {
        Texture2D icon;
        string powerText;
        string powerTooltip;

        int powerGeneration = getPowerGeneration();
        int maxPowerGeneration = getMaxPowerGeneration();

        int powerCollection = getPowerCollection();
        if (powerCollection > 0)
        {
          icon = ResourceList.StaticIcons.PowerGeneration;
          powerText = Util.gridResourceToString(powerCollection);
          powerTooltip = StringList.get("tooltip_power_collection", Util.gridResourceToString(powerCollection));
        }
        else
        {
          if (maxPowerGeneration >= 0)
          {
            int maxPowerGeneration2 = getMaxPowerGeneration();
            icon = ResourceList.StaticIcons.PowerGeneration;
            powerText = Util.gridResourceToString(powerGeneration) + " / " + Util.gridResourceToString(maxPowerGeneration2);
            powerTooltip = StringList.get("tooltip_power_generation", Util.powerToString(powerGeneration), Util.powerToString(maxPowerGeneration2));
          }
          else
          {
            icon = ResourceList.StaticIcons.PowerConsumption;
            powerText = Util.gridResourceToString(-powerGeneration);
            int componentPowerGeneration = getComponentPowerGeneration();
            if (componentPowerGeneration < 0)
            {
              powerTooltip = StringList.get("tooltip_power_consumption_components", Util.powerToString(-powerGeneration), Util.powerToString(-componentPowerGeneration));
            }
            else
            {
              powerTooltip = StringList.get("tooltip_power_consumption", Util.powerToString(-powerGeneration));
            }
          }
        }
        mPowerDescriptionItem.setText(powerText);
        mPowerDescriptionItem.setTooltip(powerTooltip);
        mPowerDescriptionItem.setIcon(icon);
      }
    }

    public virtual bool anyWaterGeneratingComponents()
    {
      return false;
    }

    /// <summary>
    /// A row when generation is non-zero or a component generates water; an indicator for positive
    /// generators and any storage.
    /// </summary>
    protected void initWaterDescription(float waterGeneration)
    {
      if (waterGeneration != 0.0f || anyWaterGeneratingComponents())
      {
        mWaterDescriptionItem = new DescriptionItem();
        mDescriptionItems.add(mWaterDescriptionItem);
        updateWaterDescription();
      }

      if (waterGeneration > 0.0f || getWaterStorageCapacity() > 0)
      {
        mWaterGridIndicator = new Indicator(StringList.get("water_grid"), ResourceList.StaticIcons.WaterGrid, IndicatorType.WaterGrid);
        mIndicators.Add(mWaterGridIndicator);
      }
    }

    /// <summary>
    /// Generators show current over maximum; consumers show consumption as a positive number, with
    /// the component share when it is non-zero.
    /// </summary>
    protected void updateWaterDescription()
    {
      if (mWaterDescriptionItem != null)
      {
        int waterGeneration = getWaterGeneration();
        int maxWaterGeneration = getMaxWaterGeneration();
        Texture2D icon = (maxWaterGeneration > 0) ? ResourceList.StaticIcons.WaterGeneration : ResourceList.StaticIcons.WaterConsumption;
        mWaterDescriptionItem.setIcon(icon);

        if (maxWaterGeneration > 0)
        {
          mWaterDescriptionItem.setText(Util.gridResourceToString(waterGeneration) + "/" + Util.gridResourceToString(getMaxWaterGeneration()));
          mWaterDescriptionItem.setTooltip(StringList.get("tooltip_water_generation") + ": " + Util.gridResourceToString(waterGeneration));
        }
        else
        {
          mWaterDescriptionItem.setText(Util.gridResourceToString(-waterGeneration));
          int componentWaterGeneration = getComponentWaterGeneration();
          if (componentWaterGeneration == 0)
          {
            mWaterDescriptionItem.setTooltip(StringList.get("tooltip_water_consumption") + ": " + Util.gridResourceToString(-waterGeneration));
          }
          else
          {
            mWaterDescriptionItem.setTooltip(StringList.get("tooltip_water_consumption_components", Util.gridResourceToString(-waterGeneration), Util.gridResourceToString(-componentWaterGeneration)));
          }
        }
      }
    }

    /// <summary>
    /// The row is created when generation first becomes non-zero and never removed; it shows the
    /// absolute value with an icon chosen by sign.
    /// </summary>
    protected void updateOxygenDescription()
    {
      int oxygenGeneration = getOxygenGeneration();
      
      if (oxygenGeneration != 0 && mOxygenDescriptionItem == null)
      {
        mOxygenDescriptionItem = new DescriptionItem();
        mDescriptionItems.add(mOxygenDescriptionItem);
      }

      if (mOxygenDescriptionItem != null)
      {
        mOxygenDescriptionItem.setText(Mathf.Abs(oxygenGeneration).ToString());
        mOxygenDescriptionItem.setIcon(oxygenGeneration > 0 ? ResourceList.StaticIcons.OxygenGeneration : ResourceList.StaticIcons.OxygenConsumption);

        var tooltipIdentifier = (oxygenGeneration > 0) ? "tooltip_oxygen_generation" : "tooltip_oxygen_consumption";
        mOxygenDescriptionItem.setTooltip(StringList.get(tooltipIdentifier, (float) Mathf.Abs(oxygenGeneration)));
      }
    }

    public void setLightEnabled(bool enabled)
    {
      mLightEnabled = enabled;
    }

    /// <summary>
    /// While emitting, Modules flagged Light get a point light whose range, height, intensity and
    /// colour follow EnvironmentManager; otherwise any light fades out and is destroyed.
    /// </summary>
    public void updateLight(float timeStep)
    {
      EnvironmentManager environmentManager = Singleton<EnvironmentManager>.getInstance();
      if (isEmittingLight())
      {
        Module module = this as Module;
        if (module != null && module.hasFlag((int) ModuleFlags.Light))
        {
          if (mLightComponent == null)
          {
            mLightComponent = createLight(0.0f);
          }

          float range = getRadius() * environmentManager.getDomeLightRange();
          if (range != mLightComponent.range)
          {
            mLightComponent.range = range;
          }

          Vector3 position = new Vector3(0.0f, getHeight() * environmentManager.getDomeLightHeight(), 0.0f);
          if (position != mLightComponent.gameObject.transform.localPosition)
          {
            mLightComponent.gameObject.transform.localPosition = position;
          }

          float targetIntensity = environmentManager.getDomeLightIntensity();
          // Dimmed to 75% while the roof is meant to be hidden.
          if (mTargetTopAlpha == 0.0f)
          {
            targetIntensity *= 0.75f;
          }
          // Rises by timeStep per call until within timeStep of the target; an intensity above the
          // target snaps down.
          if (mLightComponent.intensity < targetIntensity - timeStep)
          {
            mLightComponent.intensity += timeStep;
          }
          else if (mLightComponent.intensity > targetIntensity)
          {
            mLightComponent.intensity = targetIntensity;
          }

          // Shadows are switched on when the quality level allows and are not switched off here.
          if (ExtraQualitySettings.getQualityLevelSettings().PointLightShadows)
          {
            mLightComponent.shadows = LightShadows.Hard;
            mLightComponent.shadowStrength = 0.75f;
          }

          Color domeLightColor = environmentManager.getDomeLightColor();
          if (domeLightColor != mLightComponent.color)
          {
            mLightComponent.color = domeLightColor;
          }
        }
      }
      else
      {
        if (mLightComponent != null)
        {
          // Fades by timeStep per call; once at or below timeStep the light object is destroyed
          // and the field cleared so a later call recreates it.
          if (mLightComponent.intensity > timeStep)
          {
            mLightComponent.intensity -= timeStep;
          }
          else
          {
            UnityEngine.Object.Destroy(mLightComponent.gameObject);
            mLightComponent = null;
          }
        }
      }
    }

    /// <summary>
    /// Needs power, enabled, built and the night switch.
    /// </summary>
    private bool isEmittingLight()
    {
      return mPower && mEnabled && isBuilt() && mLightEnabled;
    }

    /// <summary>
    /// Point light under the root object, vertex-lit, with range and height scaled from the
    /// construction's radius and height.
    /// </summary>
    Light createLight(float intensity)
    {
      EnvironmentManager environmentManager = Singleton<EnvironmentManager>.getInstance();
      GameObject gameObject = new GameObject();
      gameObject.transform.parent = mObject.transform;
      gameObject.name = "Light";
      Light light = gameObject.AddComponent<Light>();
      light.type = LightType.Point;
      light.intensity = intensity;
      light.renderMode = LightRenderMode.ForceVertex;
      light.range = getRadius() * environmentManager.getDomeLightRange();
      light.gameObject.transform.localPosition = new Vector3(0.0f, getHeight() * environmentManager.getDomeLightHeight(), 0.0f);
      light.color = environmentManager.getDomeLightColor();
      return light;
    }

    public Indicator getOxygenIndicator()
    {
      return mOxygenIndicator;
    }

    /// <summary>
    /// Sums only built, enabled components; used for the consumption tooltips.
    /// </summary>
    protected int getComponentPowerGeneration()
    {
      int result = 0;
      for (int i = mComponents.Count, j = 0; j < i; ++j)
      {
        ConstructionComponent component = mComponents[j];
        if (component.isBuilt() && component.isEnabled())
        {
          result += component.getComponentType().getPowerGeneration();
        }
      }
      return result;
    }

    protected int getComponentWaterGeneration()
    {
      int result = 0;
      for (int i = mComponents.Count, j = 0; j < i; ++j)
      {
        ConstructionComponent component = mComponents[j];
        if (component.isBuilt() && component.isEnabled())
        {
          result += component.getComponentType().getWaterGeneration();
        }
      }
      return result;
    }

    public double getTimeBuilt()
    {
      return mTimeBuilt;
    }

    /// <summary>
    /// Damage counts only for the Engineer and Constructor specializations, when the condition is
    /// initialized and not Optimal.
    /// </summary>
    public override bool isDamaged(Specialization specialization)
    {
      if (mConditionIndicator.isValidValue())
      {
        return mConditionIndicator.getLevel() != IndicatorLevel.Optimal && (specialization == TypeList<Specialization, SpecializationList>.find<Engineer>() || specialization == TypeList<Specialization, SpecializationList>.find<Constructor>());
      }
      return false;
    }

    public override string getDescription()
    {
      string text = base.getDescription();
      
      // Debug details appended when DebugManager asks for them.
      if (Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
      {
        text = text + "Id: " + mId + "\n";
        if (mGrid != null)
        {
          text = text + "Grid: " + mGrid.getDescription() + "\n";
        }
        text = text + "Power: " + mPower + "\n" + "Enabled: " + mEnabled + "\n";
      }

      return text;
    }

    /// <summary>
    /// Interior only; buttonLock is true while unlocked, so the button would lock.
    /// </summary>
    public override bool isLockable(out bool buttonLock)
    {
      if (getLocation() == Location.Interior)
      {
        buttonLock = !mLocked;
        return true;
      }

      buttonLock = false;
      return false;
    }

    public bool isLocked()
    {
      return mLocked;
    }

    /// <summary>
    /// For built constructions: posts a message, drops condition to 0, locks interior ones, resets
    /// every grid, hides the shell and passes the impact to Character.
    /// </summary>
    public virtual void onImpact(ImpactType impactType)
    {
      if (isBuilt())
      {
        string key = (impactType == ImpactType.Meteor) ? "message_meteor_hit" : "message_lightning_strike";
        Texture2D icon = (impactType == ImpactType.Meteor) ? ResourceList.StaticIcons.Meteor : ResourceList.StaticIcons.Lightning;
        Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get(key, getName()), icon, this, (int) MessageType.Science));
        mConditionIndicator.setValue(0.0f);
        if (getLocation() == Location.Interior)
        {
          setLocked(true); // Lock the door opening functionality after an impact
        }
        resetGrid();

        if (mObjectTranslucent != null)
        {
          mObjectTranslucent.SetActive(false);
        }

        Character.onImpact(this, impactType);
      }
    }

    /// <summary>
    /// Returns what Indicator.increase reports. Leaving extremely low resets the grids and re-shows
    /// the shell when the roof is on or the construction is exterior.
    /// </summary>
    public override bool repair(float amount)
    {
      bool extremelyLow = mConditionIndicator.isExtremelyLow();
      bool repaired = mConditionIndicator.increase(amount);
      if (extremelyLow && !mConditionIndicator.isExtremelyLow())
      {
        resetGrid();
        if (isTopOn() || getLocation() == Location.Exterior)
        {
          if (mObjectTranslucent != null && !mObjectTranslucent.activeSelf)
          {
            mObjectTranslucent.SetActive(true);
          }
        }
      }
      return repaired;
    }

    public virtual List<Vector2> getResourcePositions()
    {
      return null;
    }

    /// <summary>
    /// Searches only direct children of mModel by name and returns the first match, else logs and
    /// returns null.
    /// </summary>
    public Transform getPoint(string name)
    {
      foreach (Transform child in mModel.transform)
      {
        if (child.name == name)
        {
          return child;
        }
      }
      Debug.LogWarning("Could not find point " + name + " in " + mObject.name);
      return null;
    }

    /// <summary>
    /// Sums over every registered construction, not only this one.
    /// </summary>
    public int calculateTotalOxygenGeneration()
    {
      int result = 0;
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        result += construction.getOxygenGeneration();
      }
      return result;
    }

    /// <summary>
    /// Reports no hit, at infinite distance.
    /// </summary>
    public bool selectionCast(Ray ray, out float distance)
    {
      bool result;
      distance = float.PositiveInfinity;
      result = false;
      return result;
    }

    /// <summary>
    /// Components can be picked only while the roof is not fully on; returns the nearest hit, or
    /// null with infinite distance.
    /// </summary>
    public ConstructionComponent componentSelectionCast(Ray ray, out float distance)
    {
      ConstructionComponent result;
      if (!isTopOn())
      {
        int count = mComponents.Count;
        float nearestDistance = float.PositiveInfinity;
        ConstructionComponent nearestComponent = null;
        for (int i = 0; i < count; i++)
        {
          float componentDistance = float.PositiveInfinity;
          if (mComponents[i].selectionCast(ray, out componentDistance) && componentDistance < nearestDistance)
          {
            nearestDistance = componentDistance;
            nearestComponent = mComponents[i];
          }
        }
        distance = nearestDistance;
        result = nearestComponent;
      }
      else
      {
        distance = float.PositiveInfinity;
        result = null;
      }
      return result;
    }

    public override bool isAwaitingBuilder()
    {
      // Also requires SecurityManager to allow going outside.
      return base.isAwaitingBuilder() && Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed();
    }

    // --------------------------------
    // Static methods
    // --------------------------------
    public static void destroyAll()
    {
      // Each construction ends without unregistering; the registries and Module's state are
      // cleared afterwards in one go.
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        construction.end();
      }

      mConstructionDictionary.Clear();

      mModuleTypes.Clear();

      mConstructions.Clear();

      Module.clear();
    }

    public static void updateAll(float timeStep, int frameIndex)
    {
      // Count is read once, so constructions added during updates are seen on the next call.
      int count = mConstructions.Count;
      for (int i = 0; i < count; ++i)
      {
        Construction construction = mConstructions[i];
        construction.update(timeStep, frameIndex);
      }

      // Ticks are spread over 64 frames by id: (id & 0x3f) must equal frameIndex, so frameIndex is
      // expected in 0 to 63. Example: id 70 gives 70 & 63 = 6 and ticks on frame 6 with timeStep *
      // 64.
      float tickTimeStep = timeStep * 64;
      for (int i = 0; i < count; ++i)
      {
        Construction construction = mConstructions[i];
        if ((construction.getId() & 0x3f) == frameIndex)
        {
          construction.tick(tickTimeStep);
        }
      }
    }

    public static Construction find(GameObject gameObject)
    {
      // Only root objects are keys; a child object returns null.
      if (mConstructionDictionary.ContainsKey(gameObject))
      {
        return mConstructionDictionary[gameObject];
      }
      return null;
    }

    public static void setRenderTops(bool renderTops, bool force = false)
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        construction.setRenderTop(renderTops);

        if (force)
        {
          // A time step of 1 moves alpha by 2, so each roof reaches 0 or 1 in one call.
          construction.updateTopRender(1.0f, true);
        }
      }
    }

    public static void resetGrid()
    {
      // Clears all grids and every construction's reference; the next update of any built
      // construction triggers calculateGrid.
      Grid.clear();
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        construction.setGrid(null);
      }
    }

    public static void calculateGrid()
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        // A built construction with no grid and a built link gets a new Grid calculated from it
        // and its signs refreshed; unlinked constructions keep a null grid.
        if (construction.isBuilt() && construction.getGrid() == null && construction.anyBuiltLinks())
        {
          Grid grid = new Grid();
          grid.calculate(construction);

          construction.updateWarnings();
        }
      }
    }

    /// <summary>
    /// True when any link is built, interior or exterior.
    /// </summary>
    public bool anyBuiltLinks()
    {
      for (int i = mLinks.Count, j = 0; j < i; ++j)
      {
        if (mLinks[j].isBuilt())
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// First built link in list order, or null.
    /// </summary>
    public Construction getBuiltLink()
    {
      for (int i = mLinks.Count, j = 0; j < i; ++j)
      {
        if (mLinks[j].isBuilt())
        {
          return mLinks[j];
        }
      }
      return null;
    }

    public Construction getBuiltInteriorLink()
    {
      for (int i = mLinks.Count, j = 0; j < i; ++j)
      {
        if (mLinks[j].isBuilt() && mLinks[j].getLocation() == Location.Interior)
        {
          return mLinks[j];
        }
      }
      return null;
    }

    /// <summary>
    /// Counts interior links whether built or not.
    /// </summary>
    public int getInteriorLinkCount()
    {
      int result = 0;
      for (int i = 0; i < mLinks.Count; i++)
      {
        if (mLinks[i].getLocation() == Location.Interior)
        {
          result++;
        }
      }
      return result;
    }

    public Construction getInteriorLink()
    {
      for (int i = 0; i < mLinks.Count; i++)
      {
        if (mLinks[i].getLocation() == Location.Interior)
        {
          return mLinks[i];
        }
      }
      return null;
    }

    public bool anyBuiltInteriorLinks()
    {
      for (int i = mLinks.Count, j = 0; j < i; ++j)
      {
        if (mLinks[j].isBuilt() && mLinks[j].getLocation() == Location.Interior)
        {
          return true;
        }
      }
      return false;
    }

    public static void serializeAll(XmlNode rootNode, string name)
    {
      // Each saved construction writes a "construction" element under a new node named name.
      XmlNode constructionsNode = Serialization.createNode(rootNode, name);
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        // Constructions still being placed are never saved. On load they are simply absent.
        if (!construction.isDestroyed() && construction.mState != BuildableState.Placing)
        {
          construction.serialize(constructionsNode, "construction");
        }
      }
    }

    public static void startDeserializing(XmlNode node)
    {
      // The caller then calls deserialize repeatedly to run the stages; modules load first so
      // connections can find them by id.
      mXmlNode = node;
      mLoader = new Loader();

      // Begin by deserializing modules
      mLoader.addStage(deserializeModules);

      // Connect links with loaded modules
      mLoader.addStage(deserializeConnections);

      // Check whether any constructions need any resources, or are missing links
      mLoader.addStage(endDeserializing);
    }

    public static bool deserialize()
    {
      return mLoader.runStage();
    }

    /// <summary>
    /// Only Module entries are created here; other entries wait for their stage.
    /// </summary>
    private static bool deserializeModules()
    {
      foreach (XmlNode node in mXmlNode.ChildNodes)
      {
        if (node.Name == "construction")
        {
          string typeName = Serialization.deserializeType(node);
          if (typeName == typeof(Module).Name)
          {
            Module module = Module.create(node);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Each Connection entry expects at least two saved link ids, resolved to constructions already
    /// loaded; an error is logged when either is not a Module.
    /// </summary>
    private static bool deserializeConnections()
    {
      foreach (XmlNode node in mXmlNode.ChildNodes)
      {
        if (node.Name == "construction")
        {
          string typeName = Serialization.deserializeType(node);
          if (typeName == typeof(Connection).Name)
          {
            List<Construction> links = deserializeLinks(node);

            if (! (links[0] is Module))
            {
              Debug.LogError("Link is not module: " + links[0].getId());
            }

            if (!(links[1] is Module))
            {
              Debug.LogError("Link is not module: " + links[1].getId());
            }

            Connection connection = Connection.create((Module)(links[0]), (Module)(links[1]), node);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Grids are calculated once all links exist, colours snap to their state without easing, and
    /// the save node is released.
    /// </summary>
    private static bool endDeserializing()
    {
      calculateGrid();

      for (int i = 0; i < mConstructions.Count; i++)
      {
        mConstructions[i].setColor(mConstructions[i].calculateColor(), true);
      }

      // Drop the node passed in while deserializing
      mXmlNode = null;

      return true;
    }

    /// <summary>
    /// Ids keep their saved order; an unknown id adds a null entry.
    /// </summary>
    public static List<Construction> deserializeLinks(XmlNode constructionNode)
    {
      List<Construction> links = new List<Construction>();
      List<int> ids = Serialization.deserializeIntList(constructionNode["links"], "id");
      foreach (int id in ids)
      {
        links.Add(find(id));
      }
      return links;
    }

    /// <summary>
    /// Linear scan in creation order; first match wins, null if none.
    /// </summary>
    public static Construction find(int id)
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        if (construction.getId() == id)
        {
          return construction;
        }
      }
      return null;
    }

    public static Construction findConstructionAwaitingMaterials(Character character, ResourceType resourceType)
    {
      // Delegates to SearchUtil over the full registry and casts the result back.
      return (Construction) SearchUtil.findAwaitingMaterials(mConstructions, character, resourceType);
    }

    public static void findConstructionAwaitingMaterials(Character character, SortedList<float, Buildable> sortedList)
    {
      SearchUtil.findAwaitingMaterials(mConstructions, character, sortedList);
    }

    public static Construction find(Vector3 position, BuildableState state, int maxTargets)
    {
      return (Construction) SearchUtil.find(mConstructions, position, state, maxTargets);
    }

    public static Construction findAwaitingBuilder(Character character)
    {
      return (Construction) SearchUtil.findAwaitingBuilder(mConstructions, character);
    }

    public static void setAllLightsEnabled(bool enabled)
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        construction.setLightEnabled(enabled);
      }
    }

    /// <summary>
    /// Speeds are reset to getAnimationSpeed; timeScale and paused are not read here.
    /// </summary>
    public static void onTimeScaleChanged(float timeScale, bool paused)
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        if (construction.mCurrentAnimationState != null)
        {
          construction.mCurrentAnimationState.speed = construction.getAnimationSpeed();
        }
      }
    }

    /// <summary>
    /// Only translucent shells receive the tint.
    /// </summary>
    public static void setAllTints(Color tint)
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        if (construction.mObjectTranslucent != null)
        {
          construction.mObjectTranslucent.setColorPropertyRecursive(ShaderProperty.Tint, tint);
        }
      }
    }

    public static int getInteriorConstructionCount()
    {
      int result = 0;
      for (int i = 0; i < mConstructions.Count; i++)
      {
        if (mConstructions[i].getLocation() == Location.Interior)
        {
          result++;
        }
      }
      return result;
    }

    /// <summary>
    /// Refreshes every construction's signs and colour after loading.
    /// </summary>
    public static void onPostLoad()
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        construction.updateWarnings();
      }
    }

    public static Construction getFirst()
    {
      if (mConstructions.Count > 0)
      {
        return mConstructions[0];
      }
      return null;
    }

    /// <summary>
    /// Mean of all root positions.
    /// </summary>
    public static Vector3 getAveragePosition()
    {
      Vector3 position = Vector3.zero;
      for (int i = 0; i < mConstructions.Count; i++)
      {
        position += mConstructions[i].getPosition();
      }
      return position / mConstructions.Count;
    }

    public static int getCount()
    {
      return mConstructions.Count;
    }

    /// <summary>
    /// True for an empty registry.
    /// </summary>
    public static bool allBuilt()
    {
      for (int i = 0; i < mConstructions.Count; i++)
      {
        if (!mConstructions[i].isBuilt())
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// First built interior construction with no surveyor that does not need an airlock.
    /// </summary>
    public static Construction findUnsurveyed()
    {
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction construction = mConstructions[j];
        if (construction.isBuilt() && construction.getLocation() == Location.Interior && !construction.isSurveyed() && !construction.hasFlag((int) ConstructionFlags.NeedsAirlock))
        {
          return mConstructions[j];
        }
      }
      return null;
    }

    /// <summary>
    /// Compares squared distances to skip square roots; null when the registry is empty.
    /// </summary>
    public static Construction findNearestConstruction(Vector3 position)
    {
      Construction nearest = null;
      float nearestSqrDistance = float.PositiveInfinity;
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction candidate = mConstructions[j];
        float sqrDistance = (candidate.getPosition() - position).sqrMagnitude;
        if (sqrDistance < nearestSqrDistance)
        {
          nearest = candidate;
          nearestSqrDistance = sqrDistance;
        }
      }
      return nearest;
    }

    public static Construction findNearestInteriorConstruction(Vector3 position)
    {
      Construction nearest = null;
      float nearestSqrDistance = float.PositiveInfinity;
      for (int i = mConstructions.Count, j = 0; j < i; ++j)
      {
        Construction candidate = mConstructions[j];
        if (candidate.getLocation() == Location.Interior)
        {
          float sqrDistance = (candidate.getPosition() - position).sqrMagnitude;
          if (sqrDistance < nearestSqrDistance)
          {
            nearest = candidate;
            nearestSqrDistance = sqrDistance;
          }
        }
      }
      return nearest;
    }

    /// <summary>
    /// Lowest score wins among built, linked, damaged constructions with no potential users. Score
    /// is distance minus 100 for high priority, minus 100 for very low condition, or minus 200 for
    /// extremely low when not very low. Example: 150 away with high priority scores 50, beating an
    /// ordinary one 80 away.
    /// </summary>
    public static Construction findDamaged(Character character, Specialization specialization)
    {
      float bestScore = float.MaxValue;
      Construction result = null;
      for (int i = 0; i < mConstructions.Count; i++)
      {
        Construction construction = mConstructions[i];
        if (construction.isDamaged(specialization) && construction.isBuilt() && construction.anyBuiltLinks())
        {
          int potentialUserCount = construction.getPotentialUserCount(character);
          if (potentialUserCount == 0)
          {
            float score = (construction.getPosition() - character.getPosition()).magnitude;
            if (construction.isHighPriority())
            {
              score -= 100f;
            }
            if (construction.mConditionIndicator.isVeryLow())
            {
              score -= 100f;
            }
            else
            {
              if (construction.mConditionIndicator.isExtremelyLow())
              {
                score -= 200f;
              }
            }
            if (score < bestScore)
            {
              bestScore = score;
              result = construction;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Nearest extremely damaged, built interior construction with a built link and no potential
    /// users.
    /// </summary>
    public static Construction findExtremelyDamagedInterior(Character character)
    {
      float minDistance = float.MaxValue;
      Construction result = null;
      for (int i = 0; i < mConstructions.Count; i++)
      {
        Construction construction = mConstructions[i];
        if (construction.isExtremelyDamaged() && construction.isBuilt() && construction.getLocation() == Location.Interior && construction.anyBuiltLinks())
        {
          int potentialUserCount = construction.getPotentialUserCount(character);
          if (potentialUserCount == 0)
          {
            float distance = (construction.getPosition() - character.getPosition()).magnitude;
            if (distance < minDistance)
            {
              minDistance = distance;
              result = construction;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Lowers condition directly.
    /// </summary>
    public void debugDamage(float amount)
    {
      mConditionIndicator.decrease(amount);
    }

    /// <summary>
    /// onBuilt calls this callback on every completion, so it must be set before any construction
    /// finishes.
    /// </summary>
    public static void setOnBuiltCallback(GuiDefinitions.Callback callback)
    {
      mOnBuiltCallback = callback;
    }
  }

  /// <summary>Construction flags passed to hasFlag as int: the ModuleType flags they stand for.</summary>
  public enum ConstructionFlags { Operate = ModuleType.FlagRemotelyOperated, NeedsAirlock = ModuleType.FlagAirlock }

  /// <summary>Module flags passed to hasFlag as int.</summary>
  public enum ModuleFlags { Light = ModuleType.FlagLightAtNight }

  /// <summary>Message flags passed to the Message constructors as int.</summary>
  public enum MessageType { Science = Message.FlagWarning }
}
