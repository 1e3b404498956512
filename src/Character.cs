/*
 * Implements the shared behaviour of the base's characters: creation from a specialization or from
 * saved XML, a per-frame state machine for idle, walking, interacting and dead characters, path
 * following, carrying resources, animation playback, needs indicators and serialization. Three
 * static registries hold the live characters: all of them, those per specialization and those per
 * concrete runtime type. The constructor and postInit fill the registries and destroy empties
 * them. updateAll drives each frame: update on every character, tick on the subset whose id
 * matches the frame index, then destruction of characters queued during the pass. Walking starts
 * in startWalking, waits for a navigation path, steers through path nodes via an immediate target
 * and hands arrival to the AI, while an added interaction switches the state to Interacting until
 * the last one is removed.
 */
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using UnityEngine;
using System;
namespace Planetbase
{
    /// <summary>
    /// Abstract base for all characters. Subclasses supply the selection bounds and the clip names
    /// for each animation type, and may override the virtual hooks for oxygen needs, restoring,
    /// conditions, KO handling and flee sounds.
    /// </summary>
    public abstract class Character : Selectable
    {
        /// <summary>
        /// Animating is never assigned in this class. update runs per-state work only for Walking,
        /// Interacting, Dead and Idle, so a Ko character gets no per-frame handler here.
        /// </summary>
        public enum State
        {
            Idle,
            Walking,
            Animating,
            Interacting,
            Ko,
            Dead
        }
        /// <summary>
        /// Box used by selectionCast for ray picking; selectionCast doubles its extents while the
        /// character is walking.
        /// </summary>
        public abstract UnityEngine.Bounds getSelectionBounds();
        /// <summary>
        /// Registers the new instance in the global list and in the list for its concrete runtime
        /// type, creating that list on first use. The specialization registry is filled later in
        /// postInit, once mSpecialization is known.
        /// </summary>
        public Character()
        {
            mObject = new UnityEngine.GameObject();
            mCharacters.Add(this);
            Type type = GetType();
            if (!mTypeCharacters.ContainsKey(type))
            {
                mTypeCharacters.Add(type, new List<Character>());
            }
            mTypeCharacters[type].Add(this);
        }
        /// <summary>
        /// Builds a new character of the concrete type its specialization names, through reflection
        /// and the parameterless constructor. init must run before postInit, because postInit reads
        /// mSpecialization and mName to name the scene object, pick the AI and build the model.
        /// </summary>
        public static Character create(Specialization specialization, Vector3 position, Location location)
        {
            var type = specialization.getCharacterType();
            Character character = (Character)Activator.CreateInstance(type);
            character.init(specialization, position, location);
            character.postInit();
            return character;
        }
        /// <summary>
        /// Loads a saved character. typeName is prefixed with the Planetbase namespace and resolved
        /// by reflection, then deserialize restores the fields in place of init. If the name
        /// resolves to no type, Type.GetType returns null and CreateInstance throws.
        /// </summary>
        public static Character create(string typeName, XmlNode node)
        {
            var type = Type.GetType("Planetbase." + typeName);
            Character character = (Character)Activator.CreateInstance(type);
            character.deserialize(node);
            character.postInit();
            return character;
        }
        /// <summary>
        /// Fresh ids come from the IdGenerator singleton. setLocation is used instead of a plain
        /// assignment so that a carried resource follows the location; in this creation path
        /// mLoadedResource still holds its null default.
        /// </summary>
        protected virtual void init(Specialization specialization, Vector3 position, Location location)
        {
            mId = Singleton<IdGenerator>.getInstance().generate();
            mSpecialization = specialization;
            setPosition(position);
            setLocation(location);
        }
        /// <summary>
        /// Second phase shared by both creation paths. The model must exist before
        /// playIdleAnimation, because playAnimation does nothing while mAnimation is null. The
        /// Armed description item is synced from the status flags, so a loaded armed character
        /// shows it.
        /// </summary>
        protected virtual void postInit()
        {
            mObject.name = mSpecialization.getName(Human.Gender.Unknown) + " (" + mName + ")";
            mAi = mSpecialization.getAi();
            createModel();
            setDescriptionItem(DescriptionItem.Armed, hasStatusFlag(StatusFlagArmed));
            playIdleAnimation(CharacterAnimation.PlayMode.Immediate);
            // The per-specialization list is created lazily, the same way the constructor handles
            // the type registry.
            if (!mSpecializationCharacters.ContainsKey(mSpecialization))
            {
                mSpecializationCharacters.Add(mSpecialization, new List<Character>());
            }
            mSpecializationCharacters[mSpecialization].Add(this);
        }
        /// <summary>
        /// Tears down the scene side and leaves the static registries alone, so destroyAll can call
        /// it while iterating mCharacters. Interactions go first. A loaded resource that was
        /// already destroyed elsewhere is forgotten, so unloadResource never runs on it.
        /// clearTargets runs while mObject is still set, so setTarget does not log its
        /// destroyed-character error. mObject is nulled last, and that is what makes isDestroyed
        /// report true.
        /// </summary>
        protected virtual void end()
        {
            if (isDestroyed())
            {
                UnityEngine.Debug.LogError("Trying to destroy already destroyed character: " + mName);
            }
            base.destroy();
            destroyInteractions();
            if (mLoadedResource != null && mLoadedResource.isDestroyed())
            {
                mLoadedResource = null;
            }
            clearTargets();
            clearSigns();
            if (mLoadedResource != null)
            {
                unloadResource(Resource.State.Idle);
            }
            if (mSelected)
            {
                Selection.clear();
            }
            mMaterials.destroyAll();
            UnityEngine.Object.Destroy(mObject);
            mObject = null;
            mModel = null;
        }
        /// <summary>
        /// Full removal: scene teardown, then removal from all three registries. Removing from
        /// mCharacters while updateAll or another loop walks it with a cached count would shift the
        /// list, which is why dying and departing characters go through destroyDeferred.
        /// </summary>
        public override void destroy()
        {
            end();
            mCharacters.Remove(this);
            mSpecializationCharacters[mSpecialization].Remove(this);
            mTypeCharacters[this.GetType()].Remove(this);
        }
        /// <summary>
        /// Queues this character. updateAll destroys everything in the queue after all update and
        /// tick calls of the frame have finished.
        /// </summary>
        protected void destroyDeferred()
        {
            mPendingDestruction.Add(this);
        }
        /// <summary>
        /// Any carried resource is dropped in Idle state before the character is queued for
        /// removal.
        /// </summary>
        public virtual void onReturnToShip()
        {
            if (isLoaded())
            {
                unloadResource(Resource.State.Idle);
            }
            destroyDeferred();
        }
        /// <summary>
        /// mObject is null only after end has run, so this covers both destroy and destroyAll.
        /// </summary>
        public override bool isDestroyed()
        {
            return mObject == null;
        }
        /// <summary>
        /// Rebuilds the visual model for the current location: interior characters get the full
        /// model, built with Gender.Unknown and three zero arguments, and exterior characters get
        /// the exterior model. When the character is selected, the old model's materials are
        /// restored before it is replaced, and outlines are refreshed afterwards so the highlight
        /// applies to the new model. mMaterials is emptied before the new model is created into it.
        /// </summary>
        public virtual void createModel()
        {
            if (isSelected())
            {
                restoreModel();
            }
            mMaterials.destroyAll();
            setModel(mLocation == Location.Interior ? mSpecialization.createModel(mMaterials, Human.Gender.Unknown, 0, 0, 0) : mSpecialization.createModelExterior(mMaterials));
            if (isSelected())
            {
                Selection.refreshOutlines();
            }
        }
        /// <summary>
        /// True when at least one side is the intruder specialization and the two specializations
        /// differ. An intruder and a colonist are enemies, two intruders are not, and two
        /// characters that are neither are never enemies.
        /// </summary>
        public bool isEnemy(Character character)
        {
            return ((mSpecialization == SpecializationList.IntruderInstance || character.getSpecialization() == SpecializationList.IntruderInstance) &&
                !(mSpecialization == character.getSpecialization()));
        }
        /// <summary>
        /// Per-frame update that updateAll runs for every character. If the target's selectable has
        /// been destroyed, the character drops to idle first, so the state handlers below never
        /// steer toward a removed object.
        /// </summary>
        public virtual void update(float timeStep)
        {
            if (mTarget != null)
            {
                Selectable selectable = mTarget.getSelectable();
                if (selectable != null && selectable.isDestroyed())
                {
                    setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                }
            }
            // Counts down an animation set by queueAnimation. When the transition clip's length
            // has elapsed, the queued clip starts looping, and a queued anchor from
            // startInteracting snaps the character into the interaction pose. Example: a 1.2
            // second transition with a timeStep of 0.5 fires on the third frame, when the timer
            // reaches -0.3.
            if (mQueuedAnimation != null)
            {
                mAnimationQueueTime -= timeStep;
                if (mAnimationQueueTime < 0.0f)
                {
                    playAnimation(mQueuedAnimation, WrapMode.Loop, CharacterAnimation.PlayMode.Immediate);
                    if (mQueuedAnchorPoint != null)
                    {
                        setTransform(mQueuedAnchorPoint.getPosition(), mQueuedAnchorPoint.getRotation());
                        mQueuedAnchorPoint = null;
                    }
                    mQueuedAnimation = null;
                }
            }
            // States have exclusive handlers. Ko and Animating fall through all branches and do
            // nothing per frame.
            if (mState == State.Walking)
            {
                updateWalking(timeStep);
            }
            else if (mState == State.Interacting)
            {
                updateInteracting(timeStep);
            }
            else if (mState == State.Dead)
            {
                updateDead(timeStep);
            }
            else if (mState == State.Idle)
            {
                updateIdle(timeStep);
            }
        }
        /// <summary>
        /// Slower housekeeping. updateAll runs it only on frames matching this character's id, with
        /// a time step scaled by 64. A free character asks its AI for work, usage cooldowns and the
        /// block cooldown count down, and wander time accumulates.
        /// </summary>
        public virtual void tick(float timeStep)
        {
            if (isFree())
            {
                mAi.updateIdle(this);
            }
            // The count is read once. When an entry reaches zero, it is removed and the loop
            // stops, so the cached count is never used after the list shrinks. Entries after it
            // keep their time until a later tick.
            int cooldownCount = mUsageCooldowns.Count;
            for (int i = 0; i < cooldownCount; i++)
            {
                Cooldown cooldown = mUsageCooldowns[i];
                float time = cooldown.getTime() - timeStep;
                if (time <= 0.0f)
                {
                    mUsageCooldowns.Remove(cooldown);
                    break;
                }
                cooldown.setTime(time);
            }
            // The cooldown is clamped at zero. isFree treats any positive value as busy, so no
            // negative remainder is carried into the next block.
            if (mBlockCooldown > 0.0f)
            {
                mBlockCooldown -= timeStep;
                if (mBlockCooldown < 0.0f)
                {
                    mBlockCooldown = 0.0f;
                }
            }
            // Grows until resetWanderTime clears it; isWanderTime compares it with DeathTime.
            mWanderTime += timeStep;
        }
        public virtual bool requiresOxygen()
        {
            return true;
        }
        /// <summary>
        /// Also used as the character's half of the spacing when it places itself at a component or
        /// positions a carried resource in front of itself.
        /// </summary>
        public override float getRadius()
        {
            return 0.3f;
        }
        /// <summary>
        /// Builds the status text shown for the selection. While interacting, the first interaction
        /// decides the wording. If this character is its actor, the active description is used;
        /// otherwise the passive one is used. Each falls back to a localized "using X" or "being
        /// used by Y" string when the interaction provides no text.
        /// </summary>
        public override string getDescription()
        {
            string description = string.Empty;
            Selectable targetSelectable = null;
            if (mTarget != null)
            {
                targetSelectable = mTarget.getSelectable();
            }
            if (mState == State.Interacting)
            {
                if (mInteractions[0].getCharacter() == this)
                {
                    string interactionDescription = mInteractions[0].getDescription();
                    if (interactionDescription != null)
                    {
                        description += interactionDescription;
                    }
                    else
                    {
                        description += StringList.get("using", getInteractionSelectable().getName());
                    }
                }
                else
                {
                    string interactionDescription = mInteractions[0].getPassiveDescription();
                    if (interactionDescription != null)
                    {
                        description += interactionDescription;
                    }
                    else
                    {
                        description += StringList.get("being_used", mInteractions[0].getCharacter().getName());
                    }
                }
            }
            else if (mState == State.Walking)
            {
                // A walking character with a selectable target gets "carrying R" or "going", then
                // "to_get" for a resource target or "to" for anything else, then the target's
                // name, all localized. A walk to a bare position has no selectable and shows only
                // the walking text.
                if (targetSelectable != null)
                {
                    if (mLoadedResource != null)
                    {
                        description += StringList.get("carrying") + " " + mLoadedResource.getResourceType().getName() + " ";
                    }
                    else
                    {
                        description += StringList.get("going") + " ";
                    }
                    if (targetSelectable is Resource)
                    {
                        description += StringList.get("to_get") + " ";
                    }
                    else
                    {
                        description += StringList.get("to") + " ";
                    }
                    description += targetSelectable.getName();
                }
                else
                {
                    description += StringList.get("walking");
                }
            }
            else
            {
                // Idle, KO, dead and Animating characters use stateToString followed by the target
                // name, if any.
                description += stateToString(mState) + " ";
                if (targetSelectable != null)
                {
                    description += targetSelectable.getName();
                }
            }
            description += "\n";
            // Debug details are added only when the DebugManager asks for them. Indirect targets
            // are comma-joined, and counters appear only when non-zero.
            if (Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
            {
                if (mIndirectTargets != null)
                {
                    description += "Indirect Targets: ";
                    for (int i = 0; i < mIndirectTargets.Length - 1; ++i)
                    {
                        description += mIndirectTargets[i].getName() + ", ";
                    }
                    description += mIndirectTargets[mIndirectTargets.Length - 1].getName() + "\n";
                }
                if (mTarget != null)
                {
                    description += "Target: " + mTarget.getDescription() + "\n";
                }
                if (mBlockCount > 0)
                {
                    description += "Block Count: " + mBlockCount + "\n";
                }
                if (mPartialCount > 0)
                {
                    description += "Partial Count: " + mPartialCount + "\n";
                }
                if (mBlockCooldown > 0.0f)
                {
                    description += "Block Cooldown: " + mBlockCooldown + "\n";
                }
                if (mCurrentConstruction != null)
                {
                    description += "Current construction: " + mCurrentConstruction.getName() + "\n";
                }
                if (mCurrentAiRule != null)
                {
                    description += "AI Rule: " + mCurrentAiRule + "\n";
                }
                foreach (Cooldown cooldown in mUsageCooldowns)
                {
                    description += "Cooldown: " + cooldown.getObject() + " - " + cooldown.getTime().ToString("n1") + "s\n";
                }
                if (hasStatusFlag(StatusFlagArmed))
                {
                    description += "Armed\n";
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
        public override bool isDeleteable(out bool buttonEnabled)
        {
            buttonEnabled = true;
            return false;
        }
        /// <summary>
        /// Base walking speed in distance per unit of timeStep, read by updateWalkingSpeed. When
        /// hasInertia is true, this is the ceiling the speed accelerates toward rather than the
        /// immediate speed.
        /// </summary>
        public virtual float getMaxSpeed()
        {
            return 4.0f;
        }
        public virtual bool hasInertia()
        {
            return false;
        }
        public override int getId()
        {
            return mId;
        }
        /// <summary>
        /// Unlike most target getters, this one and getTargetBuildable read mTarget without a null
        /// check, so callers need a current target.
        /// </summary>
        public Selectable getTargetSelectable()
        {
            return mTarget.getSelectable();
        }
        /// <summary>
        /// The as-cast returns null when the target is another kind of selectable. The same holds
        /// for the interaction, construction, character and resource getters below.
        /// </summary>
        public ConstructionComponent getTargetComponent()
        {
            if (mTarget != null && mTarget.getSelectable() != null)
            {
                return mTarget.getSelectable() as ConstructionComponent;
            }
            return null;
        }
        /// <summary>
        /// Only the first interaction is consulted, here and in getInteractionSelectable.
        /// </summary>
        public ConstructionComponent getInteractionComponent()
        {
            if (anyInteractions())
            {
                return mInteractions[0].getSelectable() as ConstructionComponent;
            }
            return null;
        }
        public Selectable getInteractionSelectable()
        {
            if (anyInteractions())
            {
                return mInteractions[0].getSelectable();
            }
            return null;
        }
        public Construction getTargetConstruction()
        {
            if (mTarget != null)
            {
                return mTarget.getSelectable() as Construction;
            }
            return null;
        }
        public Buildable getTargetBuildable()
        {
            return mTarget.getSelectable() as Buildable;
        }
        public Character getTargetCharacter()
        {
            if (mTarget != null)
            {
                return mTarget.getSelectable() as Character;
            }
            return null;
        }
        public Target getTarget()
        {
            return mTarget;
        }
        /// <summary>
        /// With no target, returns the zero vector after logging a warning, so the result cannot
        /// tell an origin target from a missing one.
        /// </summary>
        public Vector3 getTargetPosition()
        {
            if (mTarget != null)
            {
                return mTarget.getPosition();
            }
            UnityEngine.Debug.LogWarning("Getting position with no target");
            return UnityEngine.Vector3.zero;
        }
        public Resource getTargetResource()
        {
            if (mTarget != null)
            {
                return mTarget.getSelectable() as Resource;
            }
            return null;
        }
        /// <summary>
        /// Prefers the direct target when it is a resource. Otherwise returns the first resource
        /// among the indirect targets in array order, or null.
        /// </summary>
        public Resource getIndirectTargetResource()
        {
            Resource targetResource = getTargetResource();
            if (targetResource != null)
            {
                return targetResource;
            }
            if (mIndirectTargets != null)
            {
                for (int index = 0; index < mIndirectTargets.Length; ++index)
                {
                    targetResource = mIndirectTargets[index] as Resource;
                    if (targetResource != null)
                    {
                        return targetResource;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Writes one element per character. The concrete class name goes to createNode, and
        /// deserializeAll later reads it back with deserializeType to choose the class. Enums are
        /// stored as integers. The carried resource is saved by id only. Each of the eight
        /// indicator slots that holds an indicator is stored under its CharacterIndicator enum
        /// name.
        /// </summary>
        protected virtual void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name, GetType().Name);
            Serialization.serializeVector3(node, "position", getPosition());
            Serialization.serializeQuaternion(node, "orientation", getRotation());
            Serialization.serializeInt(node, "location", (int)mLocation);
            Serialization.serializeString(node, "name", mName);
            Serialization.serializeString(node, "specialization", mSpecialization.GetType().Name);
            Serialization.serializeInt(node, "status-flags", mStatusFlags);
            Serialization.serializeInt(node, "state", (int)mState);
            Serialization.serializeInt(node, "id", mId);
            Serialization.serializeFloat(node, "wander-time", mWanderTime);
            if (mLoadedResource != null)
            {
                Serialization.serializeInt(node, "loaded-resource", mLoadedResource.getId());
            }
            for (int index = 0; index < 8; ++index)
            {
                Indicator status = mIndicators[index];
                if (status != null)
                {
                    Serialization.serializeFloat(node, ((CharacterIndicator)index).ToString(), status.getValue());
                }
            }
        }
        /// <summary>
        /// Restores the fields that serialize wrote, except the state, which is not read here and
        /// keeps its Idle default. The location is assigned directly, bypassing setLocation. The
        /// model is built afterwards, in postInit.
        /// </summary>
        protected virtual void deserialize(XmlNode node)
        {
            setPosition(Serialization.deserializeVector3(node["position"]));
            setRotation(Serialization.deserializeQuaternion(node["orientation"]));
            mLocation = (Location)Serialization.deserializeInt(node["location"]);
            mName = Serialization.deserializeString(node["name"]);
            mSpecialization = TypeList<Specialization, SpecializationList>.find(Serialization.deserializeString(node["specialization"]));
            mStatusFlags = Serialization.deserializeInt(node["status-flags"]);
            // The saved id is kept as is rather than generated, so references by id, such as
            // find(int), still match after loading.
            mId = Serialization.deserializeId(node["id"]);
            mWanderTime = Serialization.deserializeFloat(node["wander-time"]);
            XmlNode loadedResourceNode = node["loaded-resource"];
            if (loadedResourceNode != null)
            {
                // The id is resolved with Resource.find at load time, so the link depends on that
                // resource being findable at that moment.
                mLoadedResource = Resource.find(Serialization.deserializeInt(loadedResourceNode));
            }
            // Only slots that already hold an indicator are filled. A slot whose element is
            // missing keeps its current value and is logged.
            for (int index = 0; index < 8; ++index)
            {
                if (mIndicators[index] != null)
                {
                    CharacterIndicator statusType = (CharacterIndicator)index;
                    XmlNode statusValueNode = node[statusType.ToString()];
                    if (statusValueNode != null)
                    {
                        mIndicators[index].setValue(Serialization.deserializeFloat(statusValueNode));
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Could not find indicator: " + statusType.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Slots are indexed by the CharacterIndicator value, the same order serialize uses for its
        /// eight slots.
        /// </summary>
        protected Indicator getIndicator(CharacterIndicator status)
        {
            return mIndicators[(int)status];
        }
        /// <summary>
        /// Animating has no case, so it is shown as "Unknown: (Animating)".
        /// </summary>
        public static string stateToString(State state)
        {
            switch (state)
            {
                case State.Idle: return StringList.get("idle");
                case State.Walking: return StringList.get("walking");
                case State.Interacting: return StringList.get("interacting");
                case State.Ko: return StringList.get("ko");
                case State.Dead: return StringList.get("dead");
                default: return "Unknown: (" + state.ToString() + ")";
            }
        }
        public override Location getLocation()
        {
            return mLocation;
        }
        /// <summary>
        /// An inactive navigation node can still be used when the target carries Target.FlagIgnoreLocks,
        /// the same flag that is passed to path calculation.
        /// </summary>
        private bool isValidNode(NavigationNode node)
        {
            if (node.isActive())
            {
                return true;
            }
            if (mTarget.hasFlag(Target.FlagIgnoreLocks))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves the character one frame along its current walk. distance is measured to the final
        /// target, before any path work. The two helper calls act as gates: nothing moves until a
        /// usable path exists and an immediate target, the next waypoint, has been chosen.
        /// </summary>
        private void updateWalking(float timeStep)
        {
            Vector3 position = getPosition();
            float distance = (mTarget.getPosition() - position).magnitude;
            if (!updateWalkingPath())
            {
                return;
            }
            // startWalking leaves the Idle clip playing as a marker. The first frame with a ready
            // path swaps in the proper walk clip and resets the block counter, so a successful
            // path clears earlier blocking.
            if (mCurrentAnimation.getAnimationType() == CharacterAnimationType.Idle)
            {
                mBlockCount = 0;
                playWalkAnimation();
            }
            if (!updateWalkingImmediateTaget())
            {
                return;
            }
            Vector3 immediateTarget = mImmediateTarget.Value;
            Vector3 toTarget = immediateTarget - position;
            Vector3 desiredDirection = toTarget.normalized;
            Vector3 direction = getDirection();
            Quaternion? targetRotation = mTarget.getRotation();
            // Within 1 unit of a target that has a required rotation, the character turns toward
            // that rotation at up to 180 degrees per unit of timeStep instead of facing its
            // waypoint.
            if (targetRotation.HasValue && distance < 1.0f)
            {
                Quaternion rotation = getRotation();
                setRotation(Quaternion.RotateTowards(rotation, targetRotation.Value, 180.0f * timeStep));
            }
            else
            {
                // Otherwise it turns toward the waypoint only when the waypoint is farther than
                // about 0.32 units and the dot product of the facing and desired directions is
                // below 0.9961946, so small deviations leave the heading unchanged. The turn rate
                // grows with the angle: at 90 degrees off, Lerp(90, 360, 0.5) gives 225 degrees
                // per unit of time. Zeroing y keeps the look rotation level.
                if (toTarget.sqrMagnitude > 0.1f)
                {
                    if (UnityEngine.Vector3.Dot(desiredDirection, direction) < 0.9961946f)
                    {
                        Vector3 flatToTarget = toTarget;
                        flatToTarget.y = 0.0f;
                        float angleToTarget = Vector3.Angle(desiredDirection, direction);
                        float rotationSpeed = UnityEngine.Mathf.Lerp(90.0f, 360.0f, angleToTarget / 180.0f) * timeStep;
                        setRotation(UnityEngine.Quaternion.RotateTowards(getRotation(), UnityEngine.Quaternion.LookRotation(flatToTarget), rotationSpeed));
                    }
                }
            }
            updateWalkingSpeed(timeStep, distance);
            // The step is capped by both the final target distance and the waypoint distance, so
            // neither is overshot. Example: a speed of 4 and a timeStep of 0.1 give 0.4, but with
            // the waypoint 0.25 away the step is 0.25. On arrival, the AI takes over and no
            // movement is applied this frame.
            float moveDistance = UnityEngine.Mathf.Min(mCurrentSpeed * timeStep, distance);
            moveDistance = UnityEngine.Mathf.Min(moveDistance, toTarget.magnitude);
            if (mTarget.isReached(getPosition(), getRotation(), moveDistance))
            {
                onReachedTarget();
            }
            else
            {
                setPosition(getPosition() + desiredDirection * moveDistance);
            }
            // Within 0.5 units of the waypoint (squared 0.25, measured before this frame's move),
            // the waypoint is consumed. If the node's tag is a Construction, it becomes the
            // current construction; otherwise the current construction is cleared. The node is
            // then popped, and the next update picks a new waypoint.
            if (mImmediateTarget.HasValue && toTarget.sqrMagnitude < 0.25f)
            {
                if (mNavigationPath != null && mNavigationPath.anyNodes())
                {
                    mCurrentConstruction = mNavigationPath.getFirstNode().getTag() as Construction;
                    mNavigationPath.popNode();
                }
                mImmediateTarget = null;
            }
        }
        /// <summary>
        /// Returns true only when a finished, unblocked path exists and its next node is usable.
        /// The first call just requests a path and returns false, so movement starts on a later
        /// frame.
        /// </summary>
        private bool updateWalkingPath()
        {
            if (mNavigationPath == null)
            {
                NavigationGraph graph = NavigationGraph.getInstance(mLocation);
                Vector3 desiredDirection = (mTarget.getPosition() - getPosition()).normalized;
                // desiredDirection is normalized, so the path ends one unit short of the target on
                // the straight line from the character.
                Vector3 navigationEnd = mTarget.getPosition() - desiredDirection;
                int navigationFlags = mTarget.hasFlag(Target.FlagIgnoreLocks) ? 1 : 0;
                Vector3 blockOffset = Vector3.zero;
                // After blocks, the start point passed to calculatePath is moved diagonally. The
                // sign alternates with the count, and the size grows every four blocks. Example: a
                // count of 5 gives x = 1 and y = (2 % 2) * 2 - 1 = -1, scaled by Min(5 / 4, 4) =
                // 1, so the offset is (1, -1, 0). A count of 6 gives (-1, 1, 0). Counts 1 to 3
                // scale by 0, and from 16 on the scale stays at 4.
                if (mBlockCount > 0)
                {
                    blockOffset.x = (mBlockCount % 2) * 2 - 1;
                    blockOffset.y = ((mBlockCount / 2) % 2) * 2 - 1;
                    blockOffset *= UnityEngine.Mathf.Min(mBlockCount / 4, 4);
                }
                mNavigationPath = graph.calculatePath(this, getPosition() + blockOffset, navigationEnd, navigationFlags);
                return false;
            }
            NavigationPath.Status pathStatus = mNavigationPath.getStatus();
            if (pathStatus == NavigationPath.Status.Calculating)
            {
                return false;
            }
            else if (pathStatus == NavigationPath.Status.Blocked)
            {
                onBlocked();
                return false;
            }
            // If the next node is inactive and the target lacks the ignore-locks flag, the walk
            // ends in idle instead of stepping onto it.
            if (mNavigationPath != null && mNavigationPath.anyNodes())
            {
                NavigationNode nextNode = mNavigationPath.getFirstNode();
                if (!isValidNode(nextNode))
                {
                    setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Chooses the next point to steer toward when none is set. With path nodes left, it is the
        /// next node's position pushed 0 to 0.5 units toward a randomly chosen linked node, so the
        /// exact point varies between walks. Returns false when the walk must stop or the path has
        /// to be recomputed.
        /// </summary>
        private bool updateWalkingImmediateTaget()
        {
            Vector3 position = getPosition();
            if (!mImmediateTarget.HasValue && mTarget != null)
            {
                Vector3 targetPosition = mTarget.getPosition();
                if (mNavigationPath != null && mNavigationPath.anyNodes())
                {
                    var nextNode = mNavigationPath.getFirstNode();
                    if (isValidNode(nextNode))
                    {
                        mImmediateTarget = nextNode.getPosition();
                        var linkedNodeCount = nextNode.getLinkCount();
                        if (linkedNodeCount > 0)
                        {
                            var direction = (nextNode.getLink(UnityEngine.Random.Range(0, linkedNodeCount)).getPosition() - nextNode.getPosition()).normalized;
                            mImmediateTarget = mImmediateTarget + UnityEngine.Random.Range(0.0f, 0.5f) * direction;
                        }
                    }
                    else
                    {
                        setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                        return false;
                    }
                }
                else
                {
                    // With no nodes left, the character heads straight for the target if it lies
                    // within MaxImmediateTargetDistance (12 units), compared as squared lengths
                    // against 144.
                    Vector3 toTarget = targetPosition - position;
                    if (toTarget.sqrMagnitude > MaxImmediateTargetDistance * MaxImmediateTargetDistance)
                    {
                        // A partial path that ran out far from the target is dropped, so
                        // updateWalkingPath requests a new one next frame. Counts 0 and 1 resume
                        // and increment; a count of 2 gives up. setIdle resets the count. Low
                        // oxygen ends the walk instead of resuming it.
                        if (mNavigationPath != null && mNavigationPath.isPartial())
                        {
                            mNavigationPath = null;
                            if (mPartialCount >= 2)
                            {
                                setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                                UnityEngine.Debug.LogWarning(getName() + ", too many partial paths");
                            }
                            else
                            {
                                if (isIndicatorLessOrEqual(CharacterIndicator.Oxygen, IndicatorLevel.Low))
                                {
                                    setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                                    UnityEngine.Debug.Log(getName() + ", aborting path as oxygen level is low");
                                }
                                else
                                {
                                    UnityEngine.Debug.Log(getName() + ", resuming walking from partial path, " + getLocation());
                                    mPartialCount++;
                                }
                            }
                        }
                        else
                        {
                            // A far target without a partial path ends the walk. A resource target
                            // is asked to reassess its location before the character goes idle.
                            UnityEngine.Debug.LogWarning(this + " target too far: " + mTarget + ", distance is: " +
                                (toTarget).magnitude + "m, NavPath: " + mNavigationPath);
                            Resource targetResource = mTarget.getSelectable() as Resource;
                            if (targetResource != null)
                            {
                                targetResource.reassessLocation();
                            }
                            setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                        }
                        return false;
                    }
                    else
                    {
                        mImmediateTarget = targetPosition;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// With inertia, the speed moves toward a desired value by 0.75 per unit of timeStep and
        /// stays between 10% and 100% of the maximum. The desired value falls off linearly inside 3
        /// units: a maximum of 4 at 1.5 units gives 4 * 1.5 * 0.333 = 1.998. Without inertia, the
        /// speed is the maximum at once, and 1.5 times the maximum when chasing an intruder.
        /// </summary>
        private void updateWalkingSpeed(float timeStep, float distanceToTarget)
        {
            float maxSpeed = getMaxSpeed();
            if (hasInertia())
            {
                float desiredSpeed = maxSpeed;
                if (distanceToTarget < 3.0f)
                {
                    desiredSpeed = maxSpeed * distanceToTarget * 0.333f;
                }
                mCurrentSpeed = UnityEngine.Mathf.Clamp(mCurrentSpeed + timeStep * 0.75f * UnityEngine.Mathf.Sign(desiredSpeed - mCurrentSpeed),
                    maxSpeed * 0.1f, maxSpeed);
            }
            else
            {
                mCurrentSpeed = maxSpeed;
                var targetCharacter = getTargetCharacter();
                if (targetCharacter != null)
                {
                    if (targetCharacter.getSpecialization() == SpecializationList.IntruderInstance)
                    {
                        mCurrentSpeed *= 1.5f;
                    }
                }
            }
        }
        /// <summary>
        /// Abandons the walk after a blocked path and drops any load. The block cooldown is 2 per
        /// block, capped at 20: the third block gives 6, and the tenth and later give 20. While it
        /// is positive, isFree is false, so the AI leaves the character alone until tick counts it
        /// down. mBlockCount survives for the start offset in updateWalkingPath.
        /// </summary>
        private void onBlocked()
        {
            UnityEngine.Debug.LogWarning(getName() + " at " + mLocation + ": path is blocked to go to: " + mTarget);
            mBlockCount++;
            mBlockCooldown = UnityEngine.Mathf.Min(mBlockCount * 2.0f, 20.0f);
            clearTargets();
            if (isLoaded())
            {
                unloadResource(Resource.State.Idle);
            }
            setIdle(null, CharacterAnimation.PlayMode.CrossFade);
        }
        /// <summary>
        /// Picks a new random looping clip from the interaction each time the current clip's length
        /// has elapsed. An interaction with no clips for this character keeps the current one.
        /// </summary>
        private void updateInteracting(float timeStep)
        {
            mInteractionTime += timeStep;
            // Change animation after a while
            if (mCurrentAnimationState != null && mInteractionTime > mCurrentAnimationState.length)
            {
                mInteractionTime = 0.0f;
                List<CharacterAnimation> animations = mInteractions[0].getCharacterAnimations(this);
                if (animations != null && animations.Count > 0)
                {
                    playAnimation(animations[UnityEngine.Random.Range(0, animations.Count)], WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
                }
            }
        }
        /// <summary>
        /// Keeps a carried resource at the hand anchor every frame. Without an anchor, the resource
        /// sits 0.55 units up and in front of the character, at the sum of both radii (0.3 plus the
        /// resource's) along the facing.
        /// </summary>
        private void updateIdle(float timeStep)
        {
            mIdleTime += timeStep;
            if (mLoadedResource != null)
            {
                var anchorPoint = getAnchorPoint();
                if (anchorPoint != null)
                {
                    mLoadedResource.setPosition(anchorPoint.position);
                    mLoadedResource.setRotation(anchorPoint.rotation);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Animation " + mCurrentAnimationState.name + ", has no anchor point");
                    mLoadedResource.setPosition(getPosition() + UnityEngine.Vector3.up * 0.55f + getDirection() * (getRadius() + mLoadedResource.getRadius()));
                    mLoadedResource.setRotation(getRotation());
                }
            }
            // Repeat idle animation after a while
            if ((mCurrentAnimationState != null) && (mIdleTime > mCurrentAnimationState.length))
            {
                mIdleTime = 0.0f;
                playIdleAnimation(CharacterAnimation.PlayMode.CrossFade);
            }
        }
        /// <summary>
        /// Drops the load on the first dead frame. After more than DeathTime (10) units of
        /// accumulated time, the body is recycled and queued for removal at the end of updateAll.
        /// </summary>
        private void updateDead(float timeStep)
        {
            if (isLoaded())
            {
                unloadResource(Resource.State.Idle);
            }
            mDeadTime += timeStep;
            if (mDeadTime > DeathTime)
            {
                recycle();
                destroyDeferred();
            }
        }
        private void onReachedTarget()
        {
            mAi.onTargetReached(this);
        }
        /// <summary>
        /// Toggles between the two locations through setLocation, so a carried resource follows.
        /// </summary>
        public void switchLocation()
        {
            if (mLocation == Location.Exterior)
            {
                setLocation(Location.Interior);
            }
            else
            {
                setLocation(Location.Exterior);
            }
        }
        /// <summary>
        /// Keeps a carried resource's location in step with the character's. setExterior and
        /// switchLocation both route through here.
        /// </summary>
        protected virtual void setLocation(Location location)
        {
            mLocation = location;
            if (mLoadedResource != null)
            {
                mLoadedResource.setLocation(location);
            }
        }
        /// <summary>
        /// Only this overload calls prioritizeSigns before walking.
        /// </summary>
        public void startWalking(Selectable selectable)
        {
            prioritizeSigns();
            startWalking(new Target(selectable));
        }
        public void startWalking(Vector3 position, Location location)
        {
            startWalking(new Target(position, location));
        }
        /// <summary>
        /// Refuses the walk when the character stands in a locked construction or heads for a
        /// component whose parent construction is locked.
        /// </summary>
        private bool canStartWalking(Target target)
        {
            if (mCurrentConstruction != null && mCurrentConstruction.isLocked())
            {
                return false;
            }
            ConstructionComponent targetComponent = target.getSelectable() as ConstructionComponent;
            if (targetComponent != null && targetComponent.getParentConstruction().isLocked())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Wraps a single indirect target in a one-element array; null becomes a null array, not an
        /// empty one.
        /// </summary>
        public void startWalking(Target target, Selectable indirectTarget)
        {
            if (indirectTarget != null)
            {
                startWalking(target, new Selectable[1] { indirectTarget });
            }
            else
            {
                startWalking(target, (Selectable[])null);
            }
        }
        /// <summary>
        /// Central entry point for walking. A pending airlock wait is cancelled first, because
        /// isFree counts such a wait as free and lets the AI issue this walk. If the walk is not
        /// allowed, the character goes idle. Otherwise the targets are set, any old path and
        /// waypoint are discarded, and the Idle clip is played as the marker updateWalking looks
        /// for.
        /// </summary>
        public void startWalking(Target target, Selectable[] indirectTargets = null)
        {
            if (isWaitingForAirlock())
            {
                mInteractions[0].destroy();
            }
            if (anyInteractions() && !isWaitingForAirlock())
            {
                UnityEngine.Debug.LogWarning("Starting to walk when interacting: " + this.getName() + ": " + mInteractions[0]);
            }
            if (!canStartWalking(target))
            {
                setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                return;
            }
            setIndirectTargets(indirectTargets);
            if (mState == Character.State.Ko)
            {
                UnityEngine.Debug.LogWarning("Character " + getName() + ", is being given orders to walk while KO");
            }
            setTarget(target);
            mImmediateTarget = null;
            mNavigationPath = null;
            mState = State.Walking;
            playAnimation(new CharacterAnimation(CharacterAnimationType.Idle), UnityEngine.WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
        }
        /// <summary>
        /// Only the first call on a character that is not KO takes effect. Interactions are
        /// destroyed, the state becomes Ko, onKo drops targets and load, and the signs are
        /// refreshed.
        /// </summary>
        protected virtual void setKo()
        {
            if (mState != State.Ko)
            {
                destroyInteractions();
                mState = State.Ko;
                onKo();
                updateSigns();
            }
        }
        public virtual void onKo()
        {
            clearTargets();
            if (isLoaded())
            {
                unloadResource(Resource.State.Idle);
            }

        }
        public bool isConscious()
        {
            return mState != State.Ko;
        }
        /// <summary>
        /// Returns the character to Idle and drops direct targets while keeping indirect ones. With
        /// a transition clip, the clip plays once and holds its last frame, and the matching idle
        /// clip is queued to start after the transition's length. Without one, the idle clip starts
        /// in the given mode. The partial-path count and idle timer restart.
        /// </summary>
        public void setIdle([System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(null)] CharacterAnimation transitionAnimation,
            [System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(CharacterAnimation.PlayMode.CrossFade)] CharacterAnimation.PlayMode playMode)
        {
            mPartialCount = 0;
            mIdleTime = 0.0f;
            if (mState == State.Dead)
            {
                UnityEngine.Debug.LogWarning("Setting idle in the wrong state: " + stateToString(mState));
            }
            if (anyInteractions())
            {
                UnityEngine.Debug.LogWarning("Setting idle while interacting: " + mInteractions[0]);
            }
            if (transitionAnimation != null)
            {
                playAnimation(transitionAnimation, UnityEngine.WrapMode.ClampForever, playMode);
                queueAnimation(new CharacterAnimation(getIdleAnimationType()));
            }
            else
            {
                playIdleAnimation(playMode);
            }
            mState = State.Idle;
            clearDirectTargets();
        }
        /// <summary>
        /// Full reset of movement, including indirect targets; clearDirectTargets below keeps the
        /// indirect ones.
        /// </summary>
        private void clearTargets()
        {
            mCurrentSpeed = 0.0f;
            setTarget(null);
            setIndirectTargets(null);
            mImmediateTarget = null;
            mNavigationPath = null;
        }
        private void clearDirectTargets()
        {
            mCurrentSpeed = 0.0f;
            setTarget(null);
            mImmediateTarget = null;
            mNavigationPath = null;
        }
        /// <summary>
        /// Does not unload a carried resource itself; updateDead does that on the next update.
        /// </summary>
        protected virtual void setDead()
        {
            destroyInteractions();
            clearSigns();
            clearTargets();
            mState = State.Dead;
        }
        public State getState()
        {
            return mState;
        }
        /// <summary>
        /// The queued clip starts after the current clip's full length, counted down in update.
        /// With no current clip state, the request is dropped.
        /// </summary>
        public void queueAnimation(CharacterAnimation characterAnimation)
        {
            if (mCurrentAnimationState != null)
            {
                mQueuedAnimation = characterAnimation;
                mAnimationQueueTime = mCurrentAnimationState.length;
            }
        }
        /// <summary>
        /// Plays a clip by type: the subclass maps the type to clip names, and one is picked at
        /// random. Speed is the clip's own speed times the current time scale, which
        /// onTimeScaleChanged reapplies later. A missing name or a type with no names stops all
        /// animation and leaves mCurrentAnimationState null, which turns off the length-based
        /// re-picks in updateIdle and updateInteracting.
        /// </summary>
        public void playAnimation(CharacterAnimation characterAnimation, UnityEngine.WrapMode wrapMode,
            [System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(CharacterAnimation.PlayMode.CrossFade)] CharacterAnimation.PlayMode playMode)
        {
            mCurrentAnimation = characterAnimation;
            mCurrentAnimationState = null;
            if (mAnimation != null)
            {
                List<string> animationNames = getAnimationNames(characterAnimation.getAnimationType());
                if (animationNames != null)
                {
                    string animationName = (animationNames.Count == 1) ? animationNames[0] : animationNames[UnityEngine.Random.Range(0, animationNames.Count)];
                    mCurrentAnimationState = mAnimation[animationName];
                    if (mCurrentAnimationState != null)
                    {
                        mCurrentAnimationState.speed = characterAnimation.getSpeed() * Singleton<TimeManager>.getInstance().getTimeScale();
                        mCurrentAnimationState.wrapMode = wrapMode;
                        if (isDead())
                        {
                            UnityEngine.Debug.LogWarning(getName() + " playing animation while dead: " + animationName);
                        }
                        switch (playMode)
                        {
                            case CharacterAnimation.PlayMode.Immediate:
                                mAnimation.Play(animationName);
                                break;
                            case CharacterAnimation.PlayMode.CrossFade:
                                mAnimation.CrossFade(animationName);
                                break;
                        }
                        // Props match anchor points by index, up to the shorter of the two arrays.
                        // CharacterProp.Count marks a slot as wanting no prop. A wanted prop is
                        // created only in an empty slot, and an existing one is destroyed only
                        // when its slot asks for Count. A clip without props, or a model without
                        // anchors, clears every prop.
                        CharacterProp[] props = characterAnimation.getProps();
                        if (props != null && mAnchorPoints != null)
                        {
                            for (int index = 0, propCount = UnityEngine.Mathf.Min(mAnchorPoints.Length, props.Length); index < propCount; ++index)
                            {
                                if (mProps[index] == null && props[index] != CharacterProp.Count)
                                {
                                    var propObject = Singleton<CharacterPropManager>.getInstance().createProp(props[index]);
                                    propObject.transform.SetParent(mAnchorPoints[index].transform, false);
                                    mProps[index] = propObject;
                                }
                                else if (mProps[index] != null && props[index] == CharacterProp.Count)
                                {
                                    UnityEngine.Object.Destroy(mProps[index]);
                                    mProps[index] = null;
                                }
                            }
                        }
                        else
                        {
                            clearProps();
                        }
                    }
                    else
                    {
                        mAnimation.Stop();
                        UnityEngine.Debug.LogWarning("Animation not found in model: " + animationName + ", for character: " + getName() + " - " + mSpecialization.getName(Human.Gender.Unknown));
                    }
                }
                else
                {
                    mAnimation.Stop();
                    if (this is Human)
                    {
                        UnityEngine.Debug.LogWarning("Animation does not exist: " + characterAnimation.getAnimationType() + ", for character: " + getName());
                    }
                }
            }
        }
        private void clearProps()
        {
            if (mProps != null)
            {
                for (int index = 0; index < mProps.Length; ++index)
                {
                    if (mProps[index] != null)
                    {
                        UnityEngine.Object.Destroy(mProps[index]);
                        mProps[index] = null;
                    }
                }
            }
        }
        /// <summary>
        /// Checked in priority order: chasing an intruder runs, fleeing runs away, carrying uses
        /// carry clips, a storm outdoors uses the sandstorm walk, and unfit characters walk tired.
        /// </summary>
        private CharacterAnimationType getWalkAnimationType()
        {
            var targetCharacter = getTargetCharacter();
            if (targetCharacter != null && targetCharacter.getSpecialization() == SpecializationList.IntruderInstance)
            {
                return CharacterAnimationType.Run;
            }
            if (isFleeing())
            {
                return CharacterAnimationType.RunEscape;
            }
            if (isLoaded())
            {
                // Resource type flag 4 selects the light carry clips; other resource types use the
                // heavy one. getIdleAnimationType applies the same split.
                if (mLoadedResource.getResourceType().hasFlag(4))
                {
                    if (!isAbleToWork())
                    {
                        return CharacterAnimationType.CarryLightTired;
                    }
                    return CharacterAnimationType.CarryLight;
                }
                else
                {
                    return CharacterAnimationType.CarryHeavy;
                }
            }
            if (mLocation == Location.Exterior && Singleton<DisasterManager>.getInstance().getStormInProgress() != null)
            {
                return CharacterAnimationType.WalkSandstorm;
            }
            if (!isAbleToWork())
            {
                return CharacterAnimationType.WalkTired;
            }
            return CharacterAnimationType.Walk;
        }
        private CharacterAnimationType getIdleAnimationType()
        {
            if (isLoaded())
            {
                if (mLoadedResource.getResourceType().hasFlag(4))
                {
                    if (!isAbleToWork())
                    {
                        return CharacterAnimationType.IdleCarryLightTired;
                    }
                    return CharacterAnimationType.IdleCarryLight;
                }
                else
                {
                    return CharacterAnimationType.IdleCarryHeavy;
                }
            }
            else
            {
                if (!isAbleToWork())
                {
                    return CharacterAnimationType.IdleTired;
                }
                return CharacterAnimationType.Idle;
            }
        }
        /// <summary>
        /// The sandstorm walk plays at 0.75 speed; all other walk clips play at normal speed.
        /// </summary>
        public void playWalkAnimation()
        {
            var walkAnimationType = getWalkAnimationType();
            var walkAnimationSpeed = walkAnimationType == CharacterAnimationType.WalkSandstorm ? 0.75f : 1.0f;
            playAnimation(new CharacterAnimation(walkAnimationType, walkAnimationSpeed), UnityEngine.WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
        }
        public void playIdleAnimation([System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.DefaultParameterValue(CharacterAnimation.PlayMode.CrossFade)] CharacterAnimation.PlayMode playMode)
        {
            playAnimation(new CharacterAnimation(getIdleAnimationType()), UnityEngine.WrapMode.Loop, playMode);
        }
        public Resource getLoadedResource()
        {
            return mLoadedResource;
        }
        public bool isLoaded()
        {
            return mLoadedResource != null;
        }
        public bool isCarrying(ResourceType resourceType)
        {
            if (mLoadedResource != null)
            {
                return mLoadedResource.getResourceType() == resourceType;
            }
            return false;
        }
        /// <summary>
        /// Expects empty hands; loading while loaded only logs an error before the reference is
        /// overwritten. The resource attaches to the last anchor point, the one getAnchorPoint
        /// returns.
        /// </summary>
        public void loadResource(Resource resource)
        {
            if (mLoadedResource != null)
            {
                UnityEngine.Debug.LogError("Trying to load resource while loaded: " + resource.getName());
            }
            mLoadedResource = resource;
            mLoadedResource.load();
            mLoadedResource.attach(getAnchorPoint());
            updateExoskeleton();
        }
        /// <summary>
        /// The exoskeleton is shown while the character carries a resource without flag 4, and
        /// hidden otherwise.
        /// </summary>
        private void updateExoskeleton()
        {
            if (mExoskeleton != null)
            {
                mExoskeleton.SetActive(mLoadedResource != null && !mLoadedResource.hasFlag(4));
            }
        }
        /// <summary>
        /// Needs a loaded resource. The resource is detached from the anchor before being dropped
        /// into the given state.
        /// </summary>
        public void unloadResource(Resource.State newState)
        {
            mLoadedResource.detach();
            mLoadedResource.drop(newState);
            mLoadedResource = null;
            updateExoskeleton();
        }
        /// <summary>
        /// Puts the carried resource into the module's storage slot found for the current position.
        /// If there is no slot, the resource is dropped in Idle state.
        /// </summary>
        public void storeResource(Module module)
        {
            mLoadedResource.detach();
            var storage = module.findStorageSlot(getPosition());
            if (storage != null)
            {
                storage.addResource(mLoadedResource);
            }
            else
            {
                mLoadedResource.drop(Resource.State.Idle);
            }
            mLoadedResource = null;
            updateExoskeleton();
        }
        public virtual void onMealEaten(ResourceSubtype subtype)
        {

        }
        /// <summary>
        /// Does nothing except refresh the exoskeleton when hands are empty.
        /// </summary>
        public void destroyResource()
        {
            if (mLoadedResource != null)
            {
                mLoadedResource.destroy();
                mLoadedResource = null;
            }
            updateExoskeleton();
        }
        /// <summary>
        /// Hands the carried resource over to the component in the given state; the character's
        /// reference is cleared afterwards.
        /// </summary>
        public void embedResource(ConstructionComponent component, Resource.State resourceState)
        {
            mLoadedResource.detach();
            mLoadedResource.setState(resourceState);
            component.embedResource(mLoadedResource);
            mLoadedResource = null;
            updateExoskeleton();
        }
        /// <summary>
        /// Reads the slot without a null check, so that indicator must exist. The level queries
        /// below instead treat a missing or invalid indicator as not low.
        /// </summary>
        public bool isStatusMaxedOut(CharacterIndicator status)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue.isMaxedOut();
        }
        public bool isIndicatorLessOrEqual(CharacterIndicator status, IndicatorLevel level)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue != null && statusValue.isValidValue() && statusValue.isLessOrEquals(level);
        }
        public bool isStatusSuboptimal(CharacterIndicator status)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue != null && statusValue.isValidValue() && statusValue.getLevel() != IndicatorLevel.Optimal;
        }
        public bool isIndicatorLow(CharacterIndicator status)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue != null && statusValue.isValidValue() && statusValue.isLow();
        }
        public bool isStatusVeryLow(CharacterIndicator status)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue != null && statusValue.isValidValue() && statusValue.isVeryLow();
        }
        public bool isStatusExtremelyLow(CharacterIndicator status)
        {
            var statusValue = mIndicators[(int)status];
            return statusValue != null && statusValue.isValidValue() && statusValue.isExtremelyLow();
        }
        /// <summary>
        /// Needs an indicator in the slot. Returns whatever increase reports, after refreshing that
        /// indicator's sign.
        /// </summary>
        public bool restoreStatus(CharacterIndicator status, float amount)
        {
            var statusValue = mIndicators[(int)status];
            var maxedOut = statusValue.increase(amount);
            updateSign(statusValue, statusValue.getSignType());
            return maxedOut;
        }
        /// <summary>
        /// Returns true when the indicator is at its minimum, either already or after this
        /// decrease. A missing indicator returns false. The sign is refreshed only when a decrease
        /// actually happened.
        /// </summary>
        public bool decayIndicator(CharacterIndicator status, float amount)
        {
            var statusValue = mIndicators[(int)status];
            bool minedOut = false;
            if (statusValue != null)
            {
                minedOut = statusValue.isMin();
                if (statusValue != null && !statusValue.isMin())
                {
                    minedOut = statusValue.decrease(amount);
                    updateSign(statusValue, statusValue.getSignType());
                }
            }
            return minedOut;
        }
        /// <summary>
        /// True if any of the seven listed indicators is low; slots without a valid indicator count
        /// as not low.
        /// </summary>
        public bool isLowStatus()
        {
            if (isIndicatorLow(CharacterIndicator.Hydration) ||
                isIndicatorLow(CharacterIndicator.Nutrition) ||
                isIndicatorLow(CharacterIndicator.Sleep) ||
                isIndicatorLow(CharacterIndicator.Oxygen) ||
                isIndicatorLow(CharacterIndicator.Health) ||
                isIndicatorLow(CharacterIndicator.Morale) ||
                isIndicatorLow(CharacterIndicator.Condition)
                )
            {
                return true;
            }
            return false;
        }
        public bool isVeryLowStatus()
        {
            if (isStatusVeryLow(CharacterIndicator.Hydration) ||
                isStatusVeryLow(CharacterIndicator.Nutrition) ||
                isStatusVeryLow(CharacterIndicator.Sleep) ||
                isStatusVeryLow(CharacterIndicator.Oxygen) ||
                isStatusVeryLow(CharacterIndicator.Health) ||
                isStatusVeryLow(CharacterIndicator.Morale) ||
                isStatusVeryLow(CharacterIndicator.Condition)
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A character holding a weapon is not fit for ordinary work unless its specialization has
        /// Specialization.FlagSecurity.
        /// </summary>
        public bool isFitForWork()
        {
            if (hasStatusFlag(StatusFlagArmed) && !mSpecialization.hasFlag(Specialization.FlagSecurity))
            {
                return false;
            }
            return isAbleToWork();
        }
        /// <summary>
        /// Fails on any condition, on any of five needs being very low, or on extremely low morale.
        /// It also fails when more than two needs are low. Example: low hydration and low sleep
        /// give a count of 2 and still pass; adding low nutrition makes 3 and fails.
        /// </summary>
        private bool isAbleToWork()
        {
            if (getCondition() != null)
            {
                return false;
            }
            if (isStatusVeryLow(CharacterIndicator.Hydration) ||
                isStatusVeryLow(CharacterIndicator.Nutrition) ||
                isStatusVeryLow(CharacterIndicator.Sleep) ||
                isStatusVeryLow(CharacterIndicator.Oxygen) ||
                isStatusVeryLow(CharacterIndicator.Health) ||
                isStatusExtremelyLow(CharacterIndicator.Morale)
                )
            {
                return false;
            }
            int lowCount = 0;
            if (isIndicatorLow(CharacterIndicator.Hydration))
            {
                lowCount++;
            }
            if (isIndicatorLow(CharacterIndicator.Nutrition))
            {
                lowCount++;
            }
            if (isIndicatorLow(CharacterIndicator.Sleep))
            {
                lowCount++;
            }
            if (isIndicatorLow(CharacterIndicator.Oxygen))
            {
                lowCount++;
            }
            if (isIndicatorLow(CharacterIndicator.Health))
            {
                lowCount++;
            }
            if (isStatusExtremelyLow(CharacterIndicator.Morale))
            {
                lowCount++;
            }
            return lowCount <= 2;
        }
        /// <summary>
        /// A looser test than isAbleToWork: only a condition, very low oxygen or health, or
        /// extremely low morale rule a character out.
        /// </summary>
        public bool isFitForCriticalWork()
        {
            if (getCondition() != null)
            {
                return false;
            }
            return !isStatusVeryLow(CharacterIndicator.Oxygen) && !isStatusVeryLow(CharacterIndicator.Health) && !isStatusExtremelyLow(CharacterIndicator.Morale);
        }
        /// <summary>
        /// A single low need, or very low morale, halves the work speed; no further reduction
        /// stacks.
        /// </summary>
        public float getWorkSpeed()
        {
            if (isIndicatorLow(CharacterIndicator.Hydration) ||
                isIndicatorLow(CharacterIndicator.Nutrition) ||
                isIndicatorLow(CharacterIndicator.Sleep) ||
                isIndicatorLow(CharacterIndicator.Oxygen) ||
                isIndicatorLow(CharacterIndicator.Health) ||
                isStatusVeryLow(CharacterIndicator.Morale))
            {
                return 0.5f;
            }
            else
            {
                return 1.0f;
            }
        }
        /// <summary>
        /// Keeps the targeter back-references on selectables in step. The old target's selectable
        /// forgets this character before the new one registers it. Position-only targets have no
        /// selectable and register nothing.
        /// </summary>
        private void setTarget(Target target)
        {
            if (isDestroyed())
            {
                UnityEngine.Debug.LogError("Trying to set target on destroyed character: " + getName());
            }
            if (mTarget != null)
            {
                var selectable = mTarget.getSelectable();
                if (selectable != null)
                {
                    selectable.removeTargeter(this);
                }
            }
            mTarget = target;
            if (target != null)
            {
                var selectable = target.getSelectable();
                if (selectable != null)
                {
                    selectable.addTargeter(this);
                }
            }
        }
        /// <summary>
        /// Same bookkeeping for the indirect targets, so each one lists this character while it is
        /// part of the walk.
        /// </summary>
        private void setIndirectTargets(Selectable[] indirectTargets)
        {
            if (isDestroyed())
            {
                UnityEngine.Debug.LogError("Trying to set target on destroyed character: " + getName());
            }
            if (mIndirectTargets != null)
            {
                for (int index = 0; index < mIndirectTargets.Length; ++index)
                {
                    mIndirectTargets[index].removeTargeter(this);
                }
            }
            if (indirectTargets != null)
            {
                for (int index = 0; index < indirectTargets.Length; ++index)
                {
                    indirectTargets[index].addTargeter(this);
                }
            }
            mIndirectTargets = indirectTargets;
        }
        public void setDirection(Vector3 direction)
        {
            mObject.transform.forward = direction;
        }
        public Vector3 getDirection()
        {
            return mObject.transform.forward;
        }
        public override string ToString()
        {
            return getName();
        }
        public NavigationPath getPath()
        {
            return mNavigationPath;
        }
        public Specialization getSpecialization()
        {
            return mSpecialization;
        }
        public bool hasFlag(int flag)
        {
            return mSpecialization.hasFlag(flag);
        }
        /// <summary>
        /// Tests bits of mStatusFlags; the flags are saved and restored as a whole integer.
        /// </summary>
        public bool hasStatusFlag(int flag)
        {
            return (mStatusFlags & flag) != 0;
        }
        /// <summary>
        /// Returns the remaining time of the first matching cooldown in list order, or 0 when none
        /// is pending.
        /// </summary>
        public float getUsageCooldown(ComponentType componentType)
        {
            foreach (Cooldown cooldown in mUsageCooldowns)
            {
                if (cooldown.getObject() == componentType)
                {
                    return cooldown.getTime();
                }
            }
            return 0.0f;
        }
        /// <summary>
        /// Refreshes the sign of each present indicator, and a condition sign with its severity
        /// when the character has a condition.
        /// </summary>
        protected void updateSigns()
        {
            foreach (Indicator indicator in mIndicators)
            {
                if (indicator != null)
                {
                    updateSign(indicator, indicator.getSignType());
                }
            }
            var condition = getCondition();
            if (condition != null)
            {
                setSignEnabled(SignType.HumanCondition, condition.getConditionType().getSeverity(), condition.getConditionType().getWarningSign());
            }
        }
        public void setCurrentAiRule(AiRule aiRule)
        {
            mCurrentAiRule = aiRule;
        }
        public AiRule getCurrentAiRule()
        {
            return mCurrentAiRule;
        }
        public override ICollection<Indicator> getIndicators()
        {
            return mIndicators;
        }
        /// <summary>
        /// Swaps a new model in under the character's root object. A carried resource is detached
        /// before the old model is destroyed, because it hangs on one of that model's anchors, and
        /// is reattached to the new last anchor. Tagged children supply the body used for picking,
        /// the sign anchor, the exoskeleton, the anchor points and the particle point. Layer 17 is
        /// used outdoors and 14 indoors.
        /// </summary>
        public void setModel(UnityEngine.GameObject newModel)
        {
            clearSigns();

            if (mObject != null)
            {
                if (mLoadedResource != null)
                {
                    mLoadedResource.detach();
                }
                UnityEngine.Object.Destroy(mModel);
                mModel = newModel;
                mModel.transform.SetParent(mObject.transform, false);
                mModel.name = "Character Model";
                mBody = mModel.findTaggedObject("CharacterBody");
                mSignAnchor = mModel.findTaggedObject("SignAnchor");
                mExoskeleton = mModel.findTaggedObject("CharacterExoskeleton");
                if (mBody == null)
                {
                    UnityEngine.Debug.LogWarning("Character has no body: " + getName());
                }
                mAnchorPoints = mModel.findTaggedObjects("AnchorPoint").ToArray();
                mParticlePoint = mModel.findTaggedObject("ParticlePoint");
                mAnimation = mModel.GetComponentInChildren<UnityEngine.Animation>();
                if (mLoadedResource != null)
                {
                    mLoadedResource.attach(getAnchorPoint());
                }
            }

            updateExoskeleton();

            updateSigns();
            mObject.setLayerRecursive(mLocation == Location.Exterior ? 17 : 14);
        }
        public bool isDead()
        {
            return mState == State.Dead;
        }
        public bool isKo()
        {
            return mState == State.Ko || mState == State.Dead; // DeadState remains as KO
        }
        /// <summary>
        /// The base class records the interaction before startInteracting reads it.
        /// </summary>
        public override void addInteraction(Interaction interaction)
        {
            base.addInteraction(interaction);
            startInteracting(interaction);
        }
        /// <summary>
        /// Enters Interacting. The path is dropped, the current construction is taken from the
        /// interaction when it has one, and the model is rebuilt for interactions that require a
        /// tracksuit or an uncovered head.
        /// </summary>
        private void startInteracting(Interaction interaction)
        {
            clearDirectTargets();
            mState = State.Interacting;
            mNavigationPath = null;
            mInteractionTime = 0.0f;
            Construction interactionConstruction = interaction.getCurrentConstruction();
            if (interactionConstruction != null)
            {
                mCurrentConstruction = interactionConstruction;
            }
            if (interaction.requiresTracksuit() || interaction.requiresUncoveredHead())
            {
                createModel();
            }
            // With an in-transition clip, the clip plays once and a random looping clip is queued;
            // otherwise a random looping clip starts at once.
            List<CharacterAnimation> animations = interaction.getCharacterAnimations(this);
            if (animations != null && animations.Count > 0)
            {
                CharacterAnimation animationIn = interaction.getCharacterAnimationInTransition(this);
                if (animationIn != null)
                {
                    playAnimation(animationIn, WrapMode.ClampForever, CharacterAnimation.PlayMode.CrossFade);
                    queueAnimation(animations[UnityEngine.Random.Range(0, animations.Count)]);
                }
                else
                {
                    playAnimation(animations[UnityEngine.Random.Range(0, animations.Count)], WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
                }
            }
            // With an anchor, the character snaps either to the transition-in point, with the
            // anchor queued for when the transition clip ends, or straight to the anchor. Without
            // an anchor, a component is faced and the character stands at the sum of both radii
            // from it.
            UnityEngine.Transform anchorPoint = interaction.getAnchorPoint();
            if (anchorPoint != null)
            {
                UnityEngine.Transform transitionInPoint = interaction.getTransitionInPoint();
                SimpleTransform anchorTransform = new SimpleTransform(anchorPoint.transform);
                if (transitionInPoint != null)
                {
                    setTransform(transitionInPoint.position, transitionInPoint.rotation);
                    mQueuedAnchorPoint = anchorTransform;
                }
                else
                {
                    setTransform(anchorTransform.getPosition(), anchorTransform.getRotation());
                    mQueuedAnchorPoint = null;
                }
            }
            else
            {
                mQueuedAnchorPoint = null;
                Selectable interactionSelectable = interaction.getSelectable();
                if (interactionSelectable is ConstructionComponent)
                {
                    lookAt(interactionSelectable.getPosition());
                    setPosition(interactionSelectable.getPosition() - getDirection() * (interaction.getSelectable().getRadius() + getRadius()));
                }
            }
            prioritizeSigns();
        }
        public void setTransform(Vector3 position, Quaternion rotation)
        {
            setPosition(position);
            setRotation(rotation);
        }
        public void setPosition(Vector3 position)
        {
            mObject.transform.position = position;
        }
        public override Vector3 getPosition()
        {
            return mObject.transform.position;
        }
        public void setRotation(Quaternion rotation)
        {
            mObject.transform.rotation = rotation;
        }
        public Quaternion getRotation()
        {
            return mObject.transform.rotation;
        }
        /// <summary>
        /// The loop always takes index 0 and ends only once destroy has taken every interaction out
        /// of mInteractions.
        /// </summary>
        private void destroyInteractions()
        {
            while (mInteractions != null && mInteractions.Count > 0)
            {
                mInteractions[0].destroy();
            }
        }
        /// <summary>
        /// Only when the last interaction ends on a character that is not KO does it go idle. The
        /// model is rebuilt if the interaction changed clothing. A transition-out point is used
        /// with its yaw only, and then the idle starts immediately instead of cross-fading. A
        /// finished build immediately looks for more building work.
        /// </summary>
        public override void removeInteraction(Interaction interaction)
        {
            base.removeInteraction(interaction);
            if (!anyInteractions() && !isKo())
            {
                if (interaction.requiresTracksuit() || interaction.requiresUncoveredHead())
                {
                    createModel();
                }
                UnityEngine.Transform transitionPoint = interaction.getTransitionOutPoint();
                CharacterAnimation.PlayMode idlePlayMode = CharacterAnimation.PlayMode.CrossFade;
                if (transitionPoint != null)
                {
                    setTransform(transitionPoint.position, UnityEngine.Quaternion.Euler(0.0f, transitionPoint.rotation.eulerAngles.y, 0.0f));
                    idlePlayMode = CharacterAnimation.PlayMode.Immediate;
                }
                setIdle(interaction.getCharacterAnimationOutTransition(this), idlePlayMode);
                if (interaction is InteractionBuild)
                {
                    runBuildRule();
                }
            }
            prioritizeSigns();
        }
        /// <summary>
        /// Runs a fresh build rule once, only for characters fit for work, and reports whether it
        /// found something.
        /// </summary>
        public bool runBuildRule()
        {
            if (isFitForWork())
            {
                AiRuleGoBuild buildRule = new AiRuleGoBuild();
                return buildRule.update(this);
            }
            return false;
        }
        /// <summary>
        /// Defaults for characters that cannot be restored; findRestoreable relies on
        /// needsRestoring and getRestorerSpecialization.
        /// </summary>
        public virtual bool needsRestoring()
        {
            return false;
        }
        public virtual Specialization getRestorerSpecialization()
        {
            return null;
        }
        public virtual ResourceType getRestoringResource()
        {
            return null;
        }
        public virtual bool restore(float amount)
        {
            return true;
        }
        public override string getName()
        {
            return mName;
        }
        /// <summary>
        /// Sets the description item and the status flag together, so the display and the saved
        /// flags agree.
        /// </summary>
        public void setArmed(bool armed)
        {
            setDescriptionItem(DescriptionItem.Armed, armed);
            setStatusEnabled(StatusFlagArmed, armed);
        }
        private void setStatusEnabled(int statusFlag, bool enabled)
        {
            if (enabled)
            {
                mStatusFlags |= statusFlag;
            }
            else
            {
                mStatusFlags &= ~statusFlag;
            }
        }
        /// <summary>
        /// Turns about the vertical axis only, and ignores points closer than about 0.32 units
        /// horizontally.
        /// </summary>
        public void lookAt(UnityEngine.Vector3 position)
        {
            var lookDirection = (position - getPosition());
            lookDirection.y = 0.0f;
            if (lookDirection.sqrMagnitude > 0.1f)
            {
                lookDirection.Normalize();
                setRotation(UnityEngine.Quaternion.LookRotation(lookDirection));
            }
        }
        /// <summary>
        /// Only the first interaction is checked for an airlock wait; the overload below also
        /// requires the specific airlock.
        /// </summary>
        public bool isWaitingForAirlock()
        {
            if (anyInteractions())
            {
                var interactionAirlock = mInteractions[0] as InteractionAirlock;
                if (interactionAirlock != null)
                {
                    return interactionAirlock.isWaiting();
                }
            }
            return false;
        }
        public bool isWaitingForAirlock(Module airlock)
        {
            if (anyInteractions())
            {
                var interactionAirlock = mInteractions[0] as InteractionAirlock;
                if (interactionAirlock != null)
                {
                    return interactionAirlock.isWaiting() && interactionAirlock.getAirlock() == airlock;
                }
            }
            return false;
        }
        /// <summary>
        /// Any block cooldown makes the character busy. Otherwise it is free when idle with no
        /// queued animation, or while waiting at an airlock.
        /// </summary>
        public virtual bool isFree()
        {
            if (mBlockCooldown > 0.0f)
            {
                return false;
            }
            return (mState == State.Idle && mQueuedAnimation == null) || isWaitingForAirlock();
        }
        public virtual Condition getCondition()
        {
            return null;
        }
        public virtual void setCondition(ConditionType conditionType)
        {

        }
        /// <summary>
        /// Disarms the character, drops any load, and creates a new gun resource at its position
        /// for it to carry.
        /// </summary>
        public void releaseWeapon()
        {
            setArmed(false);
            if (isLoaded())
            {
                unloadResource(Resource.State.Idle);
            }
            Resource gun = Resource.create(TypeList<ResourceType, ResourceTypeList>.find<Gun>(), getPosition(), getLocation());
            loadResource(gun);
        }
        public override float getOutlineWidth()
        {
            return 0.25f;
        }
        /// <summary>
        /// The cooldown length comes from the component type and is decremented in tick; duplicates
        /// for the same type can coexist.
        /// </summary>
        public void setUsageCooldown(ConstructionComponent component)
        {
            mUsageCooldowns.Add(new Cooldown(component.getComponentType(), component.getComponentType().getUsageCooldown()));
        }
        /// <summary>
        /// Uses the last tagged anchor point; returns null before a model with anchors exists.
        /// </summary>
        public UnityEngine.Transform getAnchorPoint()
        {
            if (mAnchorPoints != null)
            {
                return mAnchorPoints[mAnchorPoints.Length - 1].transform;
            }
            return null;
        }
        /// <summary>
        /// Slot 0 wins when both prop slots are filled.
        /// </summary>
        public UnityEngine.GameObject getProp()
        {
            if (mProps[0] != null)
            {
                return mProps[0];
            }
            return mProps[1];
        }
        public UnityEngine.Transform getParticlePoint()
        {
            if (mParticlePoint != null)
            {
                return mParticlePoint.transform;
            }
            return null;
        }
        public bool isWanderTime()
        {
            return mWanderTime > DeathTime;
        }
        public void resetWanderTime()
        {
            mWanderTime = 0.0f;
        }
        /// <summary>
        /// True when this character acts in a component restore, or is the subject of a
        /// restore-status interaction.
        /// </summary>
        protected bool isBeingRestored()
        {
            if (mInteractions != null)
            {
                for (int index = 0; index < mInteractions.Count; ++index)
                {
                    var interaction = mInteractions[index];
                    if (interaction is InteractionComponentRestore && interaction.getCharacter() == this)
                    {
                        return true;
                    }
                    if (interaction.isRestoreStatusInteraction() && interaction.getSelectable() == this)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool isFleeing()
        {
            return mCurrentAiRule is AiRuleFleeIntruder;
        }
        /// <summary>
        /// True if any interaction, not only the first, is combat.
        /// </summary>
        public bool isFighting()
        {
            if (mInteractions != null)
            {
                for (int index = 0; index < mInteractions.Count; ++index)
                {
                    var interaction = mInteractions[index];
                    if (interaction is InteractionCombat)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public override bool useExtrudedSelection()
        {
            return true;
        }
        public override void restoreModel()
        {
            if (mModel != null)
            {
                mModel.restoreMaterialRecursive();
                mModel.restoreMeshRecursive();
            }
        }
        public Construction getCurrentConstruction()
        {
            return mCurrentConstruction;
        }
        public override UnityEngine.Transform getSignAnchor()
        {
            if (mSignAnchor != null)
            {
                return mSignAnchor.transform;
            }
            return base.getSignAnchor();
        }
        public override float getSignYOffset()
        {
            return 0.75f;
        }
        public override float getSignSize()
        {
            return 1.0f;
        }
        public override bool isCloseCameraAvailable()
        {
            return false;
        }
        private bool isMining()
        {
            var interactionConstruction = getInteraction<InteractionConstruction>();
            if (interactionConstruction != null)
            {
                var module = interactionConstruction.getSelectable() as Module;
                if (module.hasFlag(ModuleType.FlagMine))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A character is protected when indoors, or when working at a module with ModuleType.FlagMine.
        /// </summary>
        public bool isProtected()
        {
            return mLocation == Location.Interior || isMining();
        }
        public virtual void playFleeSound()
        {

        }
        /// <summary>
        /// Tears down the scene objects of each character through end, then empties all registries
        /// at once; per-character destroy would change mCharacters during this loop.
        /// </summary>
        public static void destroyAll()
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                character.end();
            }
            mCharacters.Clear();
            mSpecializationCharacters.Clear();
            mTypeCharacters.Clear();
        }
        /// <summary>
        /// Returns the registry's own list, not a copy, so modifying it modifies the registry.
        /// </summary>
        public static List<Character> getSpecializationCharacters(Specialization specialization)
        {
            List<Character> characters;
            if (mSpecializationCharacters.TryGetValue(specialization, out characters))
            {
                return characters;
            }
            return null;
        }
        /// <summary>
        /// Counts characters of that specialization that carry the armed status flag; an unknown
        /// specialization gives 0.
        /// </summary>
        public static int getArmedCount(Specialization specialization)
        {
            List<Character> characters;
            if (mSpecializationCharacters.TryGetValue(specialization, out characters))
            {
                int count = 0;
                for (int index = 0; index < characters.Count; ++index)
                {
                    if (characters[index].hasStatusFlag(StatusFlagArmed))
                    {
                        ++count;
                    }
                }
                return count;
            }
            return 0;
        }
        /// <summary>
        /// Linear search over all live characters, matching the root scene object exactly.
        /// </summary>
        public static Character find(UnityEngine.GameObject gameObject)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.mObject == gameObject)
                {
                    return character;
                }
            }
            return null;
        }
        public static Character find(int id)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                Character character = mCharacters[index];
                if (character.getId() == id)
                {
                    return character;
                }
            }
            return null;
        }
        public static Character find(Specialization specialization)
        {
            List<Character> characters = null;
            if (mSpecializationCharacters.TryGetValue(specialization, out characters) && characters.Count > 0)
            {
                return characters[0];
            }
            return null;
        }
        /// <summary>
        /// Case-insensitive substring match; the first character in list order whose name contains
        /// the text wins.
        /// </summary>
        public static Character find(string name)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                Character character = mCharacters[index];
                if (character.getName().ToLower().Contains(name.ToLower()))
                {
                    return character;
                }
            }
            return null;
        }
        /// <summary>
        /// Frame driver. Every character updates first. Then each living character whose id has low
        /// six bits equal to frameIndex ticks with the step scaled by 64; if frameIndex cycles 0 to
        /// 63, each character ticks once per 64 frames. Deferred destruction runs last, so no loop
        /// above sees the list shrink.
        /// </summary>
        public static void updateAll(float timeStep, int frameIndex)
        {
            float deltaTime = timeStep * 64.0f;
            int characterCount = mCharacters.Count;
            for (int characterIndex = 0; characterIndex < characterCount; ++characterIndex)
            {
                var character = mCharacters[characterIndex];
                character.update(timeStep);
            }
            for (int characterIndex = 0; characterIndex < characterCount; ++characterIndex)
            {
                var character = mCharacters[characterIndex];
                if (!character.isDead() && (character.getId() & 63) == frameIndex)
                {
                    character.tick(deltaTime);
                }
            }
            int pendingDestructionCount = mPendingDestruction.Count;
            for (int index = 0; index < pendingDestructionCount; ++index)
            {
                mPendingDestruction[index].destroy();
            }
            mPendingDestruction.Clear();
        }
        /// <summary>
        /// Only characters whose scene object still exists are written.
        /// </summary>
        public static void serializeAll(XmlNode rootNode, string name)
        {
            XmlNode node = Serialization.createNode(rootNode, name);
            var characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (!character.isDestroyed())
                {
                    character.serialize(node, "character");
                }
            }
        }
        /// <summary>
        /// Non-character child elements are skipped; each character registers itself through its
        /// constructor and postInit.
        /// </summary>
        public static void deserializeAll(XmlNode node)
        {
            foreach (XmlNode characterNode in node.ChildNodes)
            {
                if (characterNode.Name == "character")
                {
                    create(Serialization.deserializeType(characterNode), characterNode);
                }
            }
        }
        /// <summary>
        /// Looks up the exact runtime type, so subclasses of T are not counted.
        /// </summary>
        public static int getCountOfType<T>()
        {
            System.Type type = typeof(T);
            List<Character> characters = null;
            if (mTypeCharacters.TryGetValue(type, out characters))
            {
                return characters.Count;
            }
            return 0;
        }
        public static int getHumanCount()
        {
            return getCountOfType<Colonist>() + getCountOfType<Guest>();
        }
        public static int getCountOfSpecialization(Specialization specialization)
        {
            List<Character> characters = null;
            if (mSpecializationCharacters.TryGetValue(specialization, out characters))
            {
                return characters.Count;
            }
            return 0;
        }
        public static int getCount()
        {
            return mCharacters.Count;
        }
        /// <summary>
        /// Returns the nearest character that needs restoring by this healer's specialization and
        /// has no potential users counted for the healer, comparing squared distances; null when
        /// none qualifies.
        /// </summary>
        public static Character findRestoreable(Character healer)
        {
            Character nearestPatient = null;
            float minDistance = float.MaxValue;
            int characterCount = mCharacters.Count;
            var healerPosition = healer.getPosition();
            for (int index = 0; index < characterCount; ++index)
            {
                Character testPatient = mCharacters[index];
                if (!testPatient.isDestroyed())
                {
                    if (testPatient.needsRestoring() &&
                        healer.getSpecialization() == testPatient.getRestorerSpecialization() &&
                        testPatient.getPotentialUserCount(healer) == 0)
                    {
                        float distance = (healerPosition - testPatient.getPosition()).sqrMagnitude;
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            nearestPatient = testPatient;
                        }
                    }
                }
            }
            return nearestPatient;
        }
        /// <summary>
        /// Each very-low character scores -1, each character with no low need +1, and the others 0.
        /// The total is floored at 0 and averaged. Example: four characters with two fine, one very
        /// low and one low give 1 / 4 = 0.25.
        /// </summary>
        public static float calculateOverallStatus()
        {
            float value = 0.0f;
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.isVeryLowStatus())
                {
                    value -= 1.0f;
                }
                else if (!character.isLowStatus())
                {
                    value += 1.0f;
                }
            }
            if (mCharacters.Count > 0.0f)
            {
                return UnityEngine.Mathf.Max(0.0f, value) / mCharacters.Count;
            }
            else
            {
                return 0.0f;
            }
        }
        /// <summary>
        /// Reapplies each playing clip's base speed times the new scale, matching what
        /// playAnimation set.
        /// </summary>
        public static void onTimeScaleChanged(float timeScale, bool paused)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.mCurrentAnimationState != null)
                {
                    var characterAnimation = character.mCurrentAnimation;
                    character.mCurrentAnimationState.speed = characterAnimation.getSpeed() * timeScale;
                }
            }
        }
        /// <summary>
        /// Fearless specializations are exempt from morale decay only; every other indicator decays
        /// for everyone.
        /// </summary>
        public static void decayAllIndicators(CharacterIndicator indicator, float amount)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (indicator != CharacterIndicator.Morale || !character.mSpecialization.isFearless())
                {
                    character.decayIndicator(indicator, amount);
                }
            }
        }
        /// <summary>
        /// Same rule as decayAllIndicators, limited to selected characters.
        /// </summary>
        public static void decaySelectionIndicators(CharacterIndicator indicator, float amount)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.isSelected())
                {
                    if (indicator != CharacterIndicator.Morale || !character.mSpecialization.isFearless())
                    {
                        character.decayIndicator(indicator, amount);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first visible character in list order whose bounds the ray hits, not the
        /// nearest. Characters inside a construction whose isTopOn returns true, and characters
        /// without a body, are skipped. Walking characters get doubled extents. With no hit,
        /// distance is set to infinity.
        /// </summary>
        public static Character selectionCast(UnityEngine.Ray ray, out float distance)
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.mCurrentConstruction != null && character.mCurrentConstruction.isTopOn())
                {
                    continue;
                }
                if (character.mBody == null)
                {
                    UnityEngine.Debug.LogWarning("Character has no body: " + character.getName());
                    continue;
                }
                if (character.mBody != null)
                {
                    UnityEngine.Renderer renderer = character.mBody.GetComponent<UnityEngine.Renderer>();
                    if (renderer != null)
                    {
                        if (renderer.isVisible)
                        {
                            UnityEngine.Bounds selectionBounds = character.getSelectionBounds();
                            if (character.mState == Character.State.Walking)
                            {
                                selectionBounds.extents *= 2.0f;
                            }
                            if (selectionBounds.IntersectRay(ray, out distance))
                            {
                                return character;
                            }
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Character: " + character.getSpecialization() + ", has no renderer, in object: " + character.mBody);
                    }
                }
            }
            distance = float.PositiveInfinity;
            return null;
        }
        public static Character findNearestCharacter(Character character)
        {
            return findNearestCharacter(character, character.getPosition());
        }
        /// <summary>
        /// Nearest by squared distance, ignoring destroyed characters and the excluded one; null
        /// when no other character exists.
        /// </summary>
        public static Character findNearestCharacter(Character excludeCharacter, Vector3 position)
        {
            float minDistance = float.MaxValue;
            Character nearestCharacter = null;
            foreach (var character in mCharacters)
            {
                if (character != excludeCharacter && !character.isDestroyed())
                {
                    float distance = (position - character.getPosition()).sqrMagnitude;
                    if (distance < minDistance)
                    {
                        nearestCharacter = character;
                        minDistance = distance;
                    }
                }
            }
            return nearestCharacter;
        }
        /// <summary>
        /// Moves every character whose current construction is the given one outdoors through
        /// setLocation, so carried resources follow.
        /// </summary>
        public static void setExterior(Construction construction)
        {
            for (int index = 0; index < mCharacters.Count; ++index)
            {
                var character = mCharacters[index];
                if (character.mCurrentConstruction == construction)
                {
                    character.setLocation(Location.Exterior);
                }
            }
        }
        /// <summary>
        /// Characters inside the hit construction lose one full unit of health and condition each.
        /// </summary>
        public static void onImpact(Construction construction, ImpactType impactType)
        {
            for (int index = 0; index < mCharacters.Count; ++index)
            {
                var character = mCharacters[index];
                if (character.mCurrentConstruction == construction)
                {
                    mCharacters[index].decayIndicator(CharacterIndicator.Health, 1.0f);
                    mCharacters[index].decayIndicator(CharacterIndicator.Condition, 1.0f);
                }
            }
        }
        /// <summary>
        /// Characters within 4 units of the impact, compared as squared distance against 16, lose
        /// health and condition the same way.
        /// </summary>
        public static void onImpact(ImpactType impactType, Vector3 position)
        {
            var radius = 4.0f;
            var radiusSquared = radius * radius;
            for (int index = 0; index < mCharacters.Count; ++index)
            {
                var character = mCharacters[index];
                if ((character.getPosition() - position).sqrMagnitude < radiusSquared)
                {
                    mCharacters[index].decayIndicator(CharacterIndicator.Health, 1.0f);
                    mCharacters[index].decayIndicator(CharacterIndicator.Condition, 1.0f);
                }
            }
        }
        /// <summary>
        /// Walking outdoors, everyone stops. Indoors, only those walking to a construction with
        /// ModuleType.FlagAirlock stop.
        /// </summary>
        public static void onAlert()
        {
            int characterCount = mCharacters.Count;
            for (int index = 0; index < characterCount; ++index)
            {
                var character = mCharacters[index];
                if (character.getLocation() == Location.Interior)
                {
                    if (character.getState() == State.Walking)
                    {
                        var construction = character.getTargetConstruction();
                        if (construction != null && construction.hasFlag(ModuleType.FlagAirlock))
                        {
                            character.setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                        }
                    }
                }
                else
                {
                    if (character.getState() == State.Walking)
                    {
                        character.setIdle(null, CharacterAnimation.PlayMode.CrossFade);
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same health and condition decay as an impact to every character.
        /// </summary>
        public static void debugKillAll()
        {
            for (int index = 0; index < mCharacters.Count; ++index)
            {
                var character = mCharacters[index];
                if (character != null)
                {
                    character.decayIndicator(CharacterIndicator.Health, 1.0f);
                    character.decayIndicator(CharacterIndicator.Condition, 1.0f);
                }
            }
        }
        public static Character getFirstCharacter()
        {
            if (mCharacters.Count > 0)
            {
                return mCharacters[0];
            }
            return null;
        }
        /// <summary>
        /// Location starts as Exterior until init or deserialize sets it.
        /// </summary>
        protected Location mLocation = Location.Exterior;
        /// <summary>
        /// Root scene object; null marks the character as destroyed.
        /// </summary>
        private GameObject mObject;
        private Target mTarget = null;
        private Selectable[] mIndirectTargets = null;
        // Model
        protected GameObject mModel = null;
        /// <summary>
        /// Current waypoint; null means updateWalkingImmediateTaget picks a new one on the next
        /// walking frame.
        /// </summary>
        protected Vector3? mImmediateTarget = null;
        protected GameObject mSignAnchor = null;
        protected GameObject mBody = null;
        protected GameObject mExoskeleton = null;
        /// <summary>
        /// Tagged anchor transforms from the model; the last one holds carried resources, and props
        /// use them by index.
        /// </summary>
        protected GameObject[] mAnchorPoints = null;
        protected GameObject mParticlePoint = null;
        protected Resource mLoadedResource = null;
        protected State mState = State.Idle;
        protected NavigationPath mNavigationPath = null;
        protected int mId = 0;
        protected BaseAi mAi = null;
        protected Construction mCurrentConstruction;
        protected AiRule mCurrentAiRule;
        /// <summary>
        /// Positive while recovering from a blocked path; keeps isFree false.
        /// </summary>
        private float mBlockCooldown = 0.0f;
        protected float mDeadTime = 0.0f;
        // Animation
        protected CharacterAnimation mCurrentAnimation;
        /// <summary>
        /// Set by updateWalkingSpeed and reset to 0 whenever targets are cleared.
        /// </summary>
        protected float mCurrentSpeed = 0.0f;
        protected Specialization mSpecialization = null;
        protected string mName;
        protected int mStatusFlags = 0;
        protected List<Cooldown> mUsageCooldowns = new List<Cooldown>();
        protected UnityEngine.Animation mAnimation = null;
        /// <summary>
        /// Countdown until mQueuedAnimation starts.
        /// </summary>
        protected float mAnimationQueueTime = 0.0f;
        protected CharacterAnimation mQueuedAnimation = null;
        /// <summary>
        /// Anchor pose applied when the queued interaction clip starts.
        /// </summary>
        protected SimpleTransform mQueuedAnchorPoint = null;
        protected UnityEngine.AnimationState mCurrentAnimationState = null;
        /// <summary>
        /// Blocked-path counter: it shapes the start offset and cooldown, and is reset when a walk
        /// clip starts.
        /// </summary>
        protected int mBlockCount = 0;
        /// <summary>
        /// Partial-path resumes in the current walk, limited to two.
        /// </summary>
        protected int mPartialCount = 0;
        /// <summary>
        /// Eight slots indexed by CharacterIndicator. Slots may be null, and most queries skip
        /// empty ones.
        /// </summary>
        protected Indicator[] mIndicators = new Indicator[8];
        /// <summary>
        /// Two prop slots, filled and cleared by playAnimation.
        /// </summary>
        protected GameObject[] mProps = new GameObject[2];
        protected float mInteractionTime = 0.0f;
        protected float mIdleTime = 0.0f;
        protected ObjectList<UnityEngine.Material> mMaterials = new ObjectList<UnityEngine.Material>();
        protected abstract List<string> getAnimationNames(CharacterAnimationType animationType);
        /// <summary>
        /// All live characters, in creation order. Iteration order decides ties in find,
        /// selectionCast and the update order.
        /// </summary>
        protected static List<Character> mCharacters = new List<Character>();
        protected static Dictionary<Specialization, List<Character>> mSpecializationCharacters = new Dictionary<Specialization, List<Character>>();
        protected static Dictionary<System.Type, List<Character>> mTypeCharacters = new Dictionary<System.Type, List<Character>>();
        /// <summary>
        /// Characters waiting for destroy at the end of updateAll.
        /// </summary>
        private static List<Character> mPendingDestruction = new List<Character>();
        protected float mWanderTime = 0.0f;
        /// <summary>
        /// Time a body stays before removal; isWanderTime also compares against it.
        /// </summary>
        private const float DeathTime = 10.0f;
        /// <summary>
        /// Longest straight walk to a target once no path nodes remain.
        /// </summary>
        private const float MaxImmediateTargetDistance = 12.0f;
        private const float InteractionAnimationSwitchTime = 5.0f;

        /// <summary>
        /// Bit values for mStatusFlags, combined with OR.
        /// </summary>
        public const int StatusFlagArmed = 1;
        public const int StatusFlagAggressive = 2;
        public const int StatusFlagDetected = 4;
        public static class StatusFlags { public const int CriminalChip = StatusFlagArmed; }
    }
}
