/*
 * Shared base for anything the player places and colonists then build. Its lifecycle runs Placing,
 * then Placed, Building and Built. onUserPlaced fixes the pending material costs from
 * calculateCost. Each delivery through addConstructionMaterial takes one unit off those costs.
 * Once nothing is pending the object waits for a builder. updateBuild then advances progress and
 * uses up delivered materials until onBuilt clears the construction state. Static finders let a
 * carrier choose the nearest construction or component that still needs a given resource.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace Planetbase
{
    public abstract class Buildable : Selectable
    {
        //
        // Members
        //
        protected Indicator mBuildProgress;
        /// <summary>
        /// Lifecycle state, advanced by onPlaced, startBuilding and onBuilt; tick can move it from
        /// Building back to Placed.
        /// </summary>
        protected BuildableState mState;
        /// <summary>
        /// Materials delivered so far. It is created on the first accepted delivery, released to
        /// Idle if the object is destroyed, and destroyed once building finishes.
        /// </summary>
        protected ResourceArray mConstructionMaterials;
        /// <summary>
        /// Units still to be delivered. It stays null until placement, is reduced by one unit per
        /// delivery, and is set to null again when building finishes.
        /// </summary>
        protected ResourceAmounts mPendingConstructionCosts;
        protected List<Indicator> mIndicators;
        protected bool mEnabled = true;
        protected bool mValidPosition = true;
        /// <summary>
        /// Divisor in updateBuild. It starts at 1 and is reset in onPlaced to the total number of
        /// cost units, so each unit stands for one stage of progress.
        /// </summary>
        protected int mBuildStages = 1;

        /// <summary>
        /// Tints applied to the model. Placing and invalid previews are half transparent, and the
        /// other tints are opaque.
        /// </summary>
        protected static readonly Color ColorPlacing = new Color(0.5f, 1f, 1f, 0.5f);
        protected static readonly Color ColorInvalid = new Color(1f, 0f, 0f, 0.5f);
        protected static readonly Color ColorUnderConstruction = new Color(0.33f, 0.33f, 0.33f);
        protected static readonly Color ColorPowerOff = new Color(0.5f, 0.5f, 0.4f);
        protected static readonly Color ColorNoWater = new Color(0.5f, 0.5f, 1f);
        protected static readonly Color ColorLowOxygen = new Color(1.0f, 0.5f, 0.5f);
        protected static readonly Color ColorUnlinkable = new Color(0.25f, 0.25f, 0.25f);
        protected static readonly Color ColorNormal = Color.white;

        //
        // Constructors
        //
        public Buildable()
        {
            mIndicators = new List<Indicator>();

            // Create building progress indicator
            var resources = ResourceList.StaticIcons;

            mBuildProgress = new Indicator(StringList.get("build_progress"),
                resources.Build,
                IndicatorType.Progress);
            // A value of -1 marks the indicator as showing no progress until the player places the
            // object.
            mBuildProgress.setValue(-1f);
            mIndicators.Add(mBuildProgress);

            mPendingConstructionCosts = null; // Set onPlaced.
            
        }

        //
        // Methods
        //

        // Called when the object is destroyed
        public override void destroy()
        {
            base.destroy();

            // Release the materials to get them recollected
            if (mConstructionMaterials != null)
            {
                // Returning the materials to Idle lets them be collected again instead of
                // vanishing with the object.
                for (int i = 0, count = mConstructionMaterials.getCount(); i < count; ++i)
                {
                    mConstructionMaterials.getItem(i).setState(Resource.State.Idle);
                }
            }
        }

        public virtual bool isHighPriority()
        {
            return false;
        }

        //
        // Accessors
        //
        public BuildableState getState()
        {
            return mState;
        }

        public float getBuildProgress()
        {
            // While the indicator holds its -1 no-progress value, as it does before placement and
            // after completion, the method reports 0 instead.
            if (mBuildProgress.isValidValue())
            {
                return mBuildProgress.getValue();
            }
            return 0f;
        }

        public ResourceAmounts getPendingConstructionCosts()
        {
            return mPendingConstructionCosts;
        }

        // Pending costs minus the resources already being brought by other characters
        public ResourceAmounts getPredictedPendingConstructionCosts(Character excludecharacter)
        {
            // Works on a copy so predictions never change the real pending costs. Each character
            // targeting this object, other than excludecharacter, removes one unit: that of its
            // loaded resource, or else that of the resource it is heading to fetch if that still
            // exists. For example, pending 3 metal with two other carriers bringing metal predicts
            // 1.
            ResourceAmounts predictedCosts = mPendingConstructionCosts.clone();
            for (int i = 0; i < mTargeters.Count; ++i)
            {
                Character character = mTargeters[i] as Character;
                // The casts to object make this a plain reference comparison, bypassing any
                // overloaded equality operator.
                if (character != null && (object)excludecharacter != (object)character)
                {
                    Resource loadedResource = character.getLoadedResource();
                    if (loadedResource != null)
                    {
                        predictedCosts.remove(loadedResource.getResourceType(), 1);
                    }
                    else
                    {
                        Resource targetResource = character.getIndirectTargetResource();
                        if (targetResource != null && !targetResource.isDestroyed())
                        {
                            predictedCosts.remove(targetResource.getResourceType(), 1);
                        }
                    }
                }
            }
            return predictedCosts;
        }

        //
        // Resource related methods
        //
        public virtual bool isAwaitingBuilder()
        {
            // A placed object needs a builder only when nothing is pending, whether costs were
            // never set or every unit has been delivered.
            return mState == BuildableState.Placed && (mPendingConstructionCosts == null || mPendingConstructionCosts.isEmpty());
        }

        public virtual bool isAwaitingMaterials()
        {
            return !isDestroyed() && mState == BuildableState.Placed
                && mPendingConstructionCosts != null && !mPendingConstructionCosts.isEmpty();
        }

        public virtual bool isHighPriorityConstruction()
        {
            return false;
        }

        public void addConstructionMaterial(Resource resource)
        {
            // Resource types that are not pending are ignored, so surplus deliveries are not
            // stored. mPendingConstructionCosts must already be set, which happens in onUserPlaced
            // or by deserialize.
            if(mPendingConstructionCosts.containsResourceType(resource.getResourceType()))
            {
                if (mConstructionMaterials == null)
                {
                    mConstructionMaterials = new ResourceArray();
                }
                mConstructionMaterials.add(resource);
                mPendingConstructionCosts.remove(resource.getResourceType(), 1);
            }
        }

        //
        // Events
        //
        public void onUserPlaced()
        {
            mBuildProgress.setValue(0f);
            // Cloned so that deducting deliveries never touches the amounts calculateCost
            // returned. Progress moves from -1 to 0 first, so the indicator becomes valid.
            mPendingConstructionCosts = calculateCost().clone();
            onPlaced();
        }

        public virtual void onPlaced()
        {
            mState = BuildableState.Placed;
            if (mPendingConstructionCosts != null)
            {
                mPendingConstructionCosts.setName(StringList.get("pending_resources"));
            }
            // Uses the full cost, not what is still pending, so the number of stages stays the
            // same however many materials have arrived.
            mBuildStages = calculateCost().getTotalAmount();
        }

        public virtual void startBuilding()
        {
            mState = BuildableState.Building;
        }

        public virtual void onBuilt()
        {
            // Materials are destroyed and the progress indicator is dropped from the list, so a
            // finished object shows no build bar and holds no material state.
            mState = BuildableState.Built;
            if (mConstructionMaterials != null)
            {
                mConstructionMaterials.destroyAll();
                mConstructionMaterials = null;
            }

            mIndicators.Remove(mBuildProgress);
            mBuildProgress.setValue(-1f);

            // Free Pending cost list
            mPendingConstructionCosts = null;
        }

        // Return whether building complete.
        public virtual bool updateBuild(float timeStep)
        {
            // Progress rises by timeStep times 0.4 divided by mBuildStages; a cost of 4 units
            // therefore gains 0.1 per unit of timeStep.
            if (mBuildProgress.increase(timeStep * 0.4f / mBuildStages))
            {
                onBuilt();
                return true;
            }

            // Stages reached so far. A material is destroyed whenever this exceeds stages minus
            // materials still held. For example, with 4 stages and 4 materials the first goes at
            // progress 0.25, since 1 is greater than 0, and the next goes at 0.5.
            int consCount = (int)(mBuildStages * mBuildProgress.getValue());
            if (mConstructionMaterials != null && consCount > mBuildStages - mConstructionMaterials.getCount())
            {
                mConstructionMaterials.destroyLast();
            }
            return false;
        }

        public override string getDescription()
        {
            string description = base.getDescription();
            if (Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
            {
                // These extra lines appear only when the debug manager asks for more description
                // information.
                description += "State: " + stateToString(mState) + "\n";
                description += "Position: " + getPosition() + "\n";
                if (mConstructionMaterials != null)
                {
                    description += "Construction materials: " + mConstructionMaterials.ToString() + "\n";
                }
            }
            return description;
        }

        public bool isBuilt()
        {
            return mState == BuildableState.Built;
        }

        // For special pathway-only build locations (like tube entrances).
        public virtual Location getBuildLocation()
        {
            return Location.Exterior; // Default case.
        }

        // True if location is reachable for this object, false otherwise.
        public bool calculateBuildLocationReachable()
        {
            // Only exterior placements are checked against the navigation graph; any other
            // location is treated as reachable.
            if (getBuildLocation() == Location.Exterior)
            {
                // Potentially limited by pathway-only requirement.
                return NavigationGraph.isExteriorLocationReachable(getPosition());
            }
            return true;
        }

        public virtual ResourceAmounts calculateCost()
        {
            return null;
        }

        public override ResourceAmounts calculateRecycleAmounts()
        {
            // Only built objects return materials. Each amount is scaled by 0.666 and rounded, so
            // 3 gives 2 (from 1.998) and 4 gives 3 (from 2.664). Objects that are not built return
            // null.
            if (isBuilt())
            {
                // About 2/3 of the original amounts
                ResourceAmounts amounts = calculateCost();
                foreach (ResourceAmount amount in amounts)
                {
                    amount.setAmount(Mathf.RoundToInt(amount.getAmount() * 0.666f));
                }
                return amounts;
            }
            return null;
        }

        public override ICollection<Indicator> getIndicators()
        {
            return mIndicators;
        }

        public bool isEnabled()
        {
            return mEnabled;
        }

        // Enabled and Disabled by the Disable control
        public virtual void setEnabled(bool enabled)
        {
            mEnabled = enabled;
        }

        // Can be overriden by subclasses.
        public virtual bool canBeDisabled()
        {
            return true;
        }

        public virtual void serialize(XmlNode parent, string name)
        {
            // The node is tagged with the runtime class name. The two collections are written only
            // when they exist, and deserialize rebuilds each one only if its node is present.
            XmlNode node = Serialization.createNode(parent, name, GetType().Name);
            Serialization.serializeBool(node, "enabled", mEnabled);
            Serialization.serializeInt(node, "state", (int)mState);
            Serialization.serializeFloat(node, "build-progress", mBuildProgress.getValue());
            if (mConstructionMaterials != null)
            {
                mConstructionMaterials.serialize(node, "construction-materials");
            }
            if (mPendingConstructionCosts != null)
            {
                mPendingConstructionCosts.serialize(node, "pending-construction-costs");
            }
        }

        public virtual void deserialize(XmlNode node)
        {
            mEnabled = Serialization.deserializeBool(node["enabled"]);
            mState = (BuildableState)Serialization.deserializeInt(node["state"]);
            mBuildProgress.setValue(Serialization.deserializeFloat(node["build-progress"]));
            // An absent node leaves the field as it was, so an object saved after completion keeps
            // no materials or pending costs.
            if (node["construction-materials"] != null)
            {
                mConstructionMaterials = new ResourceArray();
                mConstructionMaterials.deserialize(node["construction-materials"]);
            }
            if (node["pending-construction-costs"] != null)
            {
                mPendingConstructionCosts = new ResourceAmounts();
                mPendingConstructionCosts.deserialize(node["pending-construction-costs"]);
            }
        }

        public virtual bool isDamaged(Specialization specialization)
        {
            return false;
        }

        public virtual bool repair(float amount)
        {
            return false;
        }

        public void setValidPosition(bool validPosition)
        {
            mValidPosition = validPosition;
            // Switches the preview tint between translucent cyan and translucent red, so the
            // player sees whether the spot is allowed.
            setColor(validPosition ? ColorPlacing : ColorInvalid, true);
        }

        public bool isValidPosition()
        {
            return mValidPosition;
        }

        public virtual void tick(float timeStep)
        {
            if (mState == BuildableState.Building)
            {
                // If not being worked on by anyone, return to placed state
                if (!anyTargeters())
                {
                    mState = BuildableState.Placed;
                }
            }
        }

        public virtual bool isSurvivable(Character character)
        {
            return false;
        }

        public virtual ResourceType getRepairResource()
        {
            return null;
        }

        public virtual float getRepairRadius()
        {
            return getRadius();
        }

        public virtual float getRepairTime()
        {
            return 60f;
        }

        public virtual Vector3 getBuildTarget(Vector3 currentPosition, out Vector3 direction)
        {
            // Aims at a point on the line from the builder to the centre, 0.5 beyond the radius on
            // the builder's side. For example, with the centre at (10,0,0), the builder at the
            // origin and radius 2, the target is (7.5,0,0).
            direction = (getPosition() - currentPosition).normalized;
            Vector3 buildTarget = getPosition() - direction * (getRadius() + 0.5f);
            return buildTarget;
        }

        public virtual bool hasPriorityControls(out bool buttonHighPriority)
        {
            buttonHighPriority = false;
            return false;
        }

        //
        // Static methods
        //
        public static Buildable findAwaitingMaterials(Character character, ResourceType resourceType)
        {
            Buildable constructionAwaitingMaterials = null;

            // Constructions are searched only while going outside is allowed; components are
            // always searched.
            if (Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed())
            {
                constructionAwaitingMaterials = Construction.findConstructionAwaitingMaterials(character, resourceType);
            }

            Buildable componentAwaitingMaterials = ConstructionComponent.findComponentAwaitingMaterials(character, resourceType);
            if (constructionAwaitingMaterials != null && componentAwaitingMaterials == null)
            {
                return constructionAwaitingMaterials;
            }

            if (constructionAwaitingMaterials == null && componentAwaitingMaterials != null)
            {
                return componentAwaitingMaterials;
            }

            if (constructionAwaitingMaterials != null && componentAwaitingMaterials != null)
            {
                // When both kinds are found, the one in the other location from the character gets
                // 20 added before comparing. For example, an interior character with a
                // construction 10 away and a component 25 away compares 30 against 25 and picks
                // the component. Ties go to the component.
                float constructionDistance = (constructionAwaitingMaterials.getPosition() - character.getPosition()).magnitude;
                float componentDistance = (componentAwaitingMaterials.getPosition() - character.getPosition()).magnitude;
                if (character.getLocation() == Location.Interior)
                {
                    constructionDistance += 20f;
                }
                else
                {
                    componentDistance += 20f;
                }

                return constructionDistance < componentDistance ? constructionAwaitingMaterials : componentAwaitingMaterials;
            }

            return null;
        }

        public static System.Collections.Generic.IList<Buildable> findAwaitingMaterials(Character character)
        {
            // The comparer lets equal float keys coexist, which a SortedList would otherwise
            // reject. The returned values come out in ascending order of whatever key the two
            // finders insert.
            System.Collections.Generic.SortedList<float, Buildable> awaitingMaterials = new System.Collections.Generic.SortedList<float, Buildable>(new DuplicateKeyComparer<float>());

            if (Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed())
            {
                Construction.findConstructionAwaitingMaterials(character, awaitingMaterials);
            }

            ConstructionComponent.findConstructionAwaitingMaterials(character, awaitingMaterials);
            return awaitingMaterials.Values;
        }

        // To String method
        public static string stateToString(BuildableState state)
        {
            // Fixed English labels, used only in the debug description, not localized strings.
            switch (state)
            {
                case BuildableState.Placing:
                    return "Placing";
                case BuildableState.Placed:
                    return "Placed";
                case BuildableState.Building:
                    return "Building";
                case BuildableState.Built:
                    return "Built";
                default:
                    return "Unknown";
            }
        }
    }
}
