/*
 * Drives a ship that descends onto a target module, parks on it with its door open, then flies
 * away and removes itself. It runs as a timed state machine advanced by update. New ships come
 * from create<T>, which runs init to place the ship high above and to one side of the module and
 * then postInit to build the model, engine particles and clip list. Loaded ships come from
 * create(typeName, node), which runs deserialize instead of init before the same postInit. A
 * blocker added to the exterior navigation graph exists only while the ship is parked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Subclasses supply the prefab and may override init, postInit, the on* hooks and canTakeOff.
	/// Here states only move forward, from Landing through TakingOff.
	/// </summary>
	public abstract class LandingShip : Ship
	{
		/// <summary>
		/// The order of values matters: destroy treats the range Landed to ClosingDoor as the
		/// states in which a navigation blocker exists.
		/// </summary>
		public enum State
		{
			Landing,
			OpeningDoor,
			Landed,
			ClosingDoor,
			TakingOff
		}

		public enum Size
		{
			Regular,
			Large
		}

		protected const string AnimationNameGearIn = "gear_in";

		protected const string AnimationNameGearOut = "gear_out";

		protected const string AnimationNameDoorOpen = "door_open";

		protected const string AnimationNameDoorClose = "door_close";

		protected const string AnimationNameLanded = "landed";

		private const float StayTime = 30f;

		private const float Speed = 10f;

		protected GameObject mModel;

		/// <summary>
		/// Seconds since the last setState. It is saved, so timed transitions resume after a load.
		/// </summary>
		protected float mStateTime;

		protected State mState;

		protected Size mSize;

		private Animation mAnimation;

		/// <summary>
		/// playAnimation and queueAnimation match these names by substring, so one request can hit
		/// several clips.
		/// </summary>
		private List<string> mAnimationNames;

		/// <summary>
		/// This and mEngineParticles stay null when the model has no child tagged ShipEngine;
		/// updateEngines and setEnginesActive check for that.
		/// </summary>
		private List<GameObject> mObjectEngines;

		private List<ParticleSystemData> mEngineParticles;

		/// <summary>
		/// Requested acceleration in local axes (x right, y up, z forward), with each part kept
		/// within -1..1 by the control methods and consumed by updateFlight.
		/// </summary>
		private Vector3 mThrust = Vector3.zero;

		private float mRotationThrust;

		/// <summary>
		/// This is in local axes, not world space; updateFlight maps it through the current
		/// transform.
		/// </summary>
		private Vector3 mVelocity = Vector3.zero;

		private float mRotationSpeed;

		/// <summary>
		/// Lets gear_out play once on descent and gear_in once on the climb.
		/// </summary>
		private bool mGearDeployed;

		private bool mDoorDeployed;

		protected bool mIntruders;

		private Module mTargetModule;

		private Quaternion mOriginalRotation;

		/// <summary>
		/// A random heading the ship yaws toward during its last few units of approach.
		/// </summary>
		private Quaternion mFinalRotation;

		protected abstract GameObject getPrefab();

		/// <summary>
		/// visitorShipType defaults to Count and is passed to init, which in this class ignores it.
		/// </summary>
		public static LandingShip create<T>(Module targetModule, LandingShip.Size size, [Optional, DefaultParameterValue(VisitorShipType.Count)] VisitorShipType visitorShipType) where T : LandingShip, new()
		{
			LandingShip landingShip = new T();
			landingShip.init(targetModule, size, visitorShipType);
			landingShip.postInit();
			return landingShip;
		}

		/// <summary>
		/// Resolves the class by reflection inside the Planetbase namespace. deserialize must
		/// restore mState and mTargetModule first, because postInit reads both.
		/// </summary>
		public new static LandingShip create(string typeName, XmlNode node)
		{
			Type type = Type.GetType("Planetbase." + typeName);
			LandingShip landingShip = (LandingShip)Activator.CreateInstance(type);
			landingShip.deserialize(node);
			landingShip.postInit();
			return landingShip;
		}

		/// <summary>
		/// Places the ship 75 units above the module and a random -150..150 along world x. It faces
		/// the module's floor point across the horizontal plane, then turns a random -45..45
		/// degrees. For example, a ship starting 100 units to the left of a module whose floor
		/// point is straight below it faces +x before that turn.
		/// </summary>
		protected virtual void init(Module targetModule, LandingShip.Size size, [Optional, DefaultParameterValue(VisitorShipType.Count)] VisitorShipType visitorShipType)
		{
			this.mSize = size;
			Vector3 startPosition = targetModule.getPosition() + Vector3.up * 75f + Vector3.right * UnityEngine.Random.Range(-150f, 150f);
			Vector3 floorPosition = targetModule.getFloorPosition();
			Vector3 levelTarget = new Vector3(floorPosition.x, startPosition.y, floorPosition.z);
			Vector3 direction = (levelTarget - startPosition).normalized;
			// levelTarget shares the start height, so this only keeps LookRotation exactly level.
			direction.y = 0f;
			this.mOriginalRotation = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, UnityEngine.Random.Range(-45f, 45f), 0f);
			this.mFinalRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
			this.mState = LandingShip.State.Landing;
			this.mTargetModule = targetModule;
			this.mObject.transform.position = startPosition;
			this.mObject.transform.rotation = this.mOriginalRotation;
		}

		public override GameObject getSelectionModel()
		{
			return this.mModel;
		}

		/// <summary>
		/// Runs after either init or deserialize, and rebuilds the visuals that a ship loaded
		/// partway through its sequence should show.
		/// </summary>
		protected virtual void postInit()
		{
			this.mModel = UnityEngine.Object.Instantiate(this.getPrefab());
			this.mModel.transform.parent = this.mObject.transform;
			this.mModel.transform.position = this.mObject.transform.position;
			this.mModel.transform.rotation = this.mObject.transform.rotation;
			this.mModel.name = "Landing Ship Model";
			this.mModel.disablePhysics();
			// destroy undoes this registration while the module still exists.
			this.mTargetModule.addTargeter(this);
			// Constants.LayerShips is applied to the whole hierarchy, so it runs after the model has been
			// parented.
			this.mObject.setLayerRecursive(Constants.LayerShips);
			// Only direct children of the model tagged ShipEngine count as engines. Each of their
			// own children gets one engine particle system, parented without changing its local
			// placement.
			int childCount = this.mModel.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				GameObject child = this.mModel.transform.GetChild(i).gameObject;
				if (child.CompareTag("ShipEngine"))
				{
					if (this.mObjectEngines == null)
					{
						this.mObjectEngines = new List<GameObject>();
						this.mEngineParticles = new List<ParticleSystemData>();
					}
					int engineChildCount = child.transform.childCount;
					for (int j = 0; j < engineChildCount; j++)
					{
						GameObject engineChild = child.transform.GetChild(j).gameObject;
						ParticleSystemData particleSystemData = Singleton<ParticleManager>.getInstance().create(ResourceList.getInstance().Particles.Engine);
						particleSystemData.getGameObject().transform.SetParent(engineChild.transform, false);
						this.mEngineParticles.Add(particleSystemData);
					}
					this.mObjectEngines.Add(child);
				}
			}
			this.mAnimation = this.mModel.GetComponent<Animation>();
			if (this.mAnimation != null)
			{
				this.mAnimationNames = new List<string>();
				foreach (AnimationState animationState in this.mAnimation)
				{
					this.mAnimationNames.Add(animationState.name);
				}
			}
			// A step of 1 allows a 5-radian turn, which is more than any angle between two
			// directions, so the engines snap to their target at once.
			this.updateEngines(this.mVelocity.z, 1f);
			// A ship loaded while parked skips the descent, so it shows its gear and door already
			// out and its engines off.
			if (this.mState == LandingShip.State.Landed || this.mState == LandingShip.State.OpeningDoor)
			{
				this.setEnginesActive(false);
				this.playAnimation("gear_out", WrapMode.Once);
				this.queueAnimation("door_open");
				this.mGearDeployed = true;
			}
			// A ship loaded in Landed or ClosingDoor has passed onLanded, so its blocker is
			// restored here for destroy and onTakeOff to remove.
			if (this.mState == LandingShip.State.Landed || this.mState == LandingShip.State.ClosingDoor)
			{
				NavigationGraph.getExterior().addBlocker(this.getPosition() + this.getTransform().forward, this.getRadius());
			}
		}

		/// <summary>
		/// Stops everything, then starts each clip whose name contains name. Speed is set to the
		/// time scale at start and is not updated while the clip plays.
		/// </summary>
		protected void playAnimation(string name, [Optional, DefaultParameterValue(WrapMode.ClampForever)] WrapMode wrapMode)
		{
			if (this.mAnimation != null)
			{
				this.mAnimation.Stop();
				for (int i = 0; i < this.mAnimationNames.Count; i++)
				{
					if (this.mAnimationNames[i].Contains(name))
					{
						this.mAnimation[this.mAnimationNames[i]].wrapMode = wrapMode;
						this.mAnimation[this.mAnimationNames[i]].speed = Singleton<TimeManager>.getInstance().getTimeScale();
						this.mAnimation.Play(this.mAnimationNames[i]);
					}
				}
			}
		}

		/// <summary>
		/// Queues each matching clip after the current one, or plays it at once when idle. Unlike
		/// playAnimation, it leaves wrap mode and speed untouched.
		/// </summary>
		protected void queueAnimation(string name)
		{
			if (this.mAnimation != null)
			{
				for (int i = 0; i < this.mAnimationNames.Count; i++)
				{
					if (this.mAnimationNames[i].Contains(name))
					{
						if (this.mAnimation.isPlaying)
						{
							this.mAnimation.PlayQueued(this.mAnimationNames[i]);
						}
						else
						{
							this.mAnimation.Play(this.mAnimationNames[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// onLanded adds the blocker and onTakeOff removes it, so it exists only in Landed and
		/// ClosingDoor. It is removed with the same position and radius it was added with.
		/// </summary>
		public override void destroy()
		{
			if (this.mState >= LandingShip.State.Landed && this.mState <= LandingShip.State.ClosingDoor)
			{
				NavigationGraph.getExterior().removeBlocker(this.getPosition() + this.getTransform().forward, this.getRadius());
			}
			base.destroy();
			if (!this.mTargetModule.isDestroyed())
			{
				this.mTargetModule.removeTargeter(this);
			}
		}

		protected override void end()
		{
			Singleton<ParticleManager>.getInstance().destroy(this.mEngineParticles);
			base.end();
		}

		/// <summary>
		/// Entered on touchdown: cuts engine emission, plays the touchdown clip once and queues the
		/// door opening behind it.
		/// </summary>
		public virtual void onOpeningDoor()
		{
			this.setEnginesActive(false);
			this.playAnimation("landed", WrapMode.Once);
			this.queueAnimation("door_open");
			this.mAudioSource.play(SoundList.getInstance().ShipAirRelease, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized(), -1);
		}

		public virtual void onClosingDoor()
		{
			this.playAnimation("door_close", WrapMode.ClampForever);
		}

		/// <summary>
		/// The blocker sits one unit in front of the ship's centre and uses the ship's radius.
		/// </summary>
		public virtual void onLanded()
		{
			NavigationGraph.getExterior().addBlocker(this.getPosition() + this.getTransform().forward, this.getRadius());
		}

		/// <summary>
		/// Clears velocity and thrust so the climb starts from rest, and relights the engines.
		/// </summary>
		public virtual void onTakeOff()
		{
			this.mVelocity = Vector3.zero;
			this.mThrust = Vector3.zero;
			this.setEnginesActive(true);
			NavigationGraph.getExterior().removeBlocker(this.getPosition() + this.getTransform().forward, this.getRadius());
			this.mAudioSource.play(SoundList.getInstance().ShipEngineTakeOff, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized(), -1);
		}

		/// <summary>
		/// 4 for Regular and 6 for Large; this also sizes the navigation blocker.
		/// </summary>
		public override float getRadius()
		{
			return (this.mSize == LandingShip.Size.Regular) ? 4f : 6f;
		}

		/// <summary>
		/// The player can never delete a landing ship, and the delete button is disabled.
		/// </summary>
		public override bool isDeleteable(out bool buttonEnabled)
		{
			buttonEnabled = false;
			return false;
		}

		/// <summary>
		/// The timer advances first, so handlers see a time that includes this step. If the target
		/// module is gone, the ship queues its own removal and skips both its handler and the base
		/// update.
		/// </summary>
		public override void update(float timeStep)
		{
			this.mStateTime += timeStep;
			if (this.mTargetModule.isDestroyed())
			{
				this.destroyDeferred();
				return;
			}
			if (this.mState == LandingShip.State.Landing)
			{
				this.updateLanding(timeStep);
			}
			else if (this.mState == LandingShip.State.OpeningDoor)
			{
				this.updateOpeningDoor(timeStep);
			}
			else if (this.mState == LandingShip.State.Landed)
			{
				this.updateLanded(timeStep);
			}
			else if (this.mState == LandingShip.State.ClosingDoor)
			{
				this.updateClosingDoor(timeStep);
			}
			else if (this.mState == LandingShip.State.TakingOff)
			{
				this.updateTakingOff(timeStep);
			}
			base.update(timeStep);
		}

		public bool isLanded()
		{
			return this.mState == LandingShip.State.Landed;
		}

		/// <summary>
		/// Chooses one of three regimes by distance to the floor point. Under 0.1 it touches down.
		/// Under 1, and only while turning slower than 2, it halves velocity and spin and slides
		/// straight in at one unit per second, capped by the distance so it cannot overshoot.
		/// Otherwise it flies under the landing controller.
		/// </summary>
		private void updateLanding(float timeStep)
		{
			Vector3 position = this.getPosition();
			Vector3 floorPosition = this.mTargetModule.getFloorPosition();
			float distance = (position - floorPosition).magnitude;
			if (distance < 5f && !this.mGearDeployed)
			{
				this.mGearDeployed = true;
				this.playAnimation("gear_out", WrapMode.ClampForever);
			}
			if (!this.mAudioSource.isPlaying && distance < 25f && distance > 5f)
			{
				this.mAudioSource.play(SoundList.getInstance().ShipEngineLanding, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized(), -1);
			}
			if (distance < 0.1f)
			{
				this.setState(LandingShip.State.OpeningDoor);
			}
			else if (distance < 1f && Mathf.Abs(this.mRotationSpeed) < 2f)
			{
				this.mVelocity *= 0.5f;
				this.mRotationSpeed *= 0.5f;
				Vector3 direction = (floorPosition - this.getPosition()).normalized;
				// normalized yields a zero vector when the ship sits exactly on the point.
				if (direction.magnitude > 0.01f)
				{
					this.mObject.transform.position += direction * Mathf.Min(timeStep, distance);
				}
			}
			else
			{
				this.updateLandingControls(timeStep);
				this.updateFlight(timeStep);
				this.updateEngines(this.mVelocity.z, timeStep);
			}
		}

		/// <summary>
		/// The touchdown and door clips get 3 seconds before the ship counts as landed.
		/// </summary>
		private void updateOpeningDoor(float timeStep)
		{
			if (this.mStateTime > 3f)
			{
				this.setState(LandingShip.State.Landed);
			}
		}

		private void updateClosingDoor(float timeStep)
		{
			if (this.mStateTime > 3f)
			{
				this.setState(LandingShip.State.TakingOff);
			}
		}

		/// <summary>
		/// Each engine turns toward the target for this forward speed at up to 5 radians per
		/// second.
		/// </summary>
		private void updateEngines(float speed, float timeStep)
		{
			if (this.mObjectEngines != null)
			{
				Vector3 targetEngineOrientation = this.getTargetEngineOrientation(speed);
				int count = this.mObjectEngines.Count;
				for (int i = 0; i < count; i++)
				{
					this.mObjectEngines[i].transform.forward = Vector3.RotateTowards(this.mObjectEngines[i].transform.forward, targetEngineOrientation, 5f * timeStep, 1f);
				}
			}
		}

		/// <summary>
		/// Blends from straight up toward the ship's forward axis, with t = speed × 0.035 clamped
		/// to 0.01..1. Speed 10 gives t = 0.35; speeds of about 28.6 or more point fully forward;
		/// zero still leans 1% forward.
		/// </summary>
		private Vector3 getTargetEngineOrientation(float speed)
		{
			float t = Mathf.Clamp(speed * 0.035f, 0.01f, 1f);
			return Vector3.Lerp(Vector3.up, this.mObject.transform.forward, t);
		}

		private void setEnginesActive(bool active)
		{
			if (this.mEngineParticles != null)
			{
				for (int i = 0; i < this.mEngineParticles.Count; i++)
				{
					this.mEngineParticles[i].setEmissionEnabled(active);
				}
			}
		}

		/// <summary>
		/// Eases the engines toward near-vertical, restarts the looping idle sound whenever another
		/// clip has replaced it, and starts closing once canTakeOff allows.
		/// </summary>
		private void updateLanded(float timeStep)
		{
			this.updateEngines(0f, timeStep);
			SoundDefinition shipIdle = SoundList.getInstance().ShipIdle;
			if (this.mAudioSource.clip != shipIdle.Clip)
			{
				this.mAudioSource.play(shipIdle, true, Singleton<Profile>.getInstance().getSfxVolumeNormalized(), -1);
			}
			if (this.canTakeOff())
			{
				this.setState(LandingShip.State.ClosingDoor);
			}
		}

		/// <summary>
		/// Acceleration is thrust × 10 minus per-axis drag (0.15 sideways, 0.3 vertical, 0.025
		/// forward), so full thrust settles at about 67, 33 and 400. Yaw speed settles at 20 ×
		/// rotation thrust degrees per second. Roll and pitch are not integrated: roll is set from
		/// yaw speed, and pitch from 1.5 × forward speed capped at 10 degrees.
		/// </summary>
		private void updateFlight(float timeStep)
		{
			Vector3 drag = new Vector3(0.15f, 0.3f, 0.025f);
			this.mVelocity += (this.mThrust * 10f - Vector3.Scale(this.mVelocity, drag)) * timeStep;
			this.mRotationSpeed += (this.mRotationThrust * 10f - this.mRotationSpeed * 0.5f) * timeStep;
			Vector3 worldVelocity = this.mObject.transform.right * this.mVelocity.x + this.mObject.transform.up * this.mVelocity.y + this.mObject.transform.forward * this.mVelocity.z;
			this.mObject.transform.position += worldVelocity * timeStep;
			Vector3 eulerAngles = this.mObject.transform.rotation.eulerAngles;
			eulerAngles.z = -this.mRotationSpeed * 0.5f;
			eulerAngles.y += this.mRotationSpeed * timeStep;
			eulerAngles.x = -Mathf.Clamp(Mathf.Abs(this.mVelocity.z * 1.5f), 0f, 10f);
			this.mObject.transform.rotation = Quaternion.Euler(eulerAngles);
		}

		/// <summary>
		/// Aims from the position predicted two seconds ahead. Each horizontal thrust is the offset
		/// to the module along right or forward, clamped to -1..1, so it saturates beyond one unit
		/// and brakes near an overshoot. Lift chases the terrain floor height at a quarter of the
		/// gap. Yaw seeks the module beyond 5 units (squared 25), turns toward mFinalRotation
		/// between 5 and 1, and stops inside 1.
		/// </summary>
		private void updateLandingControls(float timeStep)
		{
			Vector3 targetPosition = this.mTargetModule.getPosition();
			Vector3 position = this.mObject.transform.position;
			Vector3 forward = this.mObject.transform.forward;
			Vector3 velocity = this.mObject.transform.right * this.mVelocity.x + this.mObject.transform.up * this.mVelocity.y + this.mObject.transform.forward * this.mVelocity.z;
			Vector3 predictedPosition = position + velocity * 2f;
			float lateralOffset = Vector3.Dot(targetPosition - predictedPosition, this.mObject.transform.right);
			float forwardOffset = Vector3.Dot(targetPosition - predictedPosition, forward);
			this.mThrust.x = Mathf.Clamp(lateralOffset, -1f, 1f);
			this.mThrust.y = Mathf.Clamp((Singleton<TerrainGenerator>.getInstance().getFloorHeight() - predictedPosition.y) * 0.25f, -1f, 1f);
			this.mThrust.z = Mathf.Clamp(forwardOffset, -1f, 1f);
			float sqrDistance = (targetPosition - position).sqrMagnitude;
			if (sqrDistance > 25f)
			{
				this.mRotationThrust = Mathf.Sign(Vector3.Dot(this.mObject.transform.right, targetPosition - position));
			}
			else if (sqrDistance > 1f)
			{
				this.mRotationThrust = Mathf.Clamp(Vector3.Dot(this.mObject.transform.right, this.mFinalRotation * Vector3.forward) * 0.5f, -1f, 1f);
			}
			else
			{
				this.mRotationThrust = 0f;
			}
		}

		/// <summary>
		/// Lift starts at 0.75 and drops by 0.25 per second to a floor of 0.1 at 2.6 s. Above
		/// height 2.5, forward thrust ramps from 0 at 1.5 s to 1 at 2.5 s. Between heights 2 and
		/// 20, yaw comes from mId % 5: for a non-negative id this gives -1, -0.5, 0, 0.5 or 1, so
		/// ships turn off in different directions.
		/// </summary>
		private void updateTakeoffControls(float timeStep)
		{
			Vector3 position = this.mObject.transform.position;
			this.mThrust.y = Mathf.Clamp(0.75f - this.mStateTime * 0.25f, 0.1f, 1f);
			if (position.y > 2.5f)
			{
				this.mThrust.z = Mathf.Clamp01(this.mStateTime - 1.5f);
			}
			this.mThrust.x = 0f;
			if (position.y > 2f && position.y < 20f)
			{
				this.mRotationThrust = (this.mId % 5 - 2f) * 0.5f;
			}
		}

		private void updateTakingOff(float timeStep)
		{
			this.updateTakeoffControls(timeStep);
			this.updateFlight(timeStep);
			this.updateEngines(this.mVelocity.z, timeStep);
			// The gear retracts one second into the climb, and only on a model that has
			// animations.
			if (this.mAnimation != null && this.mGearDeployed && this.mStateTime > 1f)
			{
				this.mGearDeployed = false;
				this.playAnimation("gear_in", WrapMode.ClampForever);
			}
			if (this.mStateTime > 30f)
			{
				this.destroyDeferred();
			}
		}

		/// <summary>
		/// The timer is reset before the hook runs. Landing has no hook because it is entered only
		/// through init or a load.
		/// </summary>
		private void setState(LandingShip.State state)
		{
			this.mStateTime = 0f;
			this.mState = state;
			if (this.mState == LandingShip.State.OpeningDoor)
			{
				this.onOpeningDoor();
			}
			else if (this.mState == LandingShip.State.Landed)
			{
				this.onLanded();
			}
			else if (this.mState == LandingShip.State.ClosingDoor)
			{
				this.onClosingDoor();
			}
			else if (this.mState == LandingShip.State.TakingOff)
			{
				this.onTakeOff();
			}
		}

		public override string getName()
		{
			return StringList.get("small_ship");
		}

		/// <summary>
		/// Half the distance to the module, capped at 10 from 20 units away.
		/// </summary>
		private float getSpeed()
		{
			float distance = (this.getPosition() - this.mTargetModule.getPosition()).magnitude;
			return 10f * Mathf.Min(20f, distance) * 0.05f;
		}

		/// <summary>
		/// Lays spawn points behind the ship in rows of five. The row is i / 5 units further back,
		/// starting at 0.9 of the module radius; the column is i % 5 - 1, giving -1..3 units right.
		/// randFlatVector(0.25) is added. For example, i = 7 gives row 1 and column offset 1.
		/// </summary>
		protected Vector3 getSpawnPosition(int i)
		{
			return this.getPosition() - this.getTransform().forward * (this.mTargetModule.getRadius() * 0.9f + (i / 5)) + this.getTransform().right * (i % 5 - 1) + MathUtil.randFlatVector(0.25f);
		}

		/// <summary>
		/// The default stay is over 30 seconds, and the ship never leaves during any disaster.
		/// </summary>
		protected virtual bool canTakeOff()
		{
			return this.mStateTime > 30f && !Singleton<DisasterManager>.getInstance().anyInProgress();
		}

		/// <summary>
		/// Writes into the node that base.serialize just appended, which is read back as parent's
		/// last child. The keys must match deserialize.
		/// </summary>
		protected override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			XmlNode shipNode = parent.LastChild;
			Serialization.serializeFloat(shipNode, "state-time", this.mStateTime);
			Serialization.serializeInt(shipNode, "state", (int)this.mState);
			Serialization.serializeInt(shipNode, "target-module", this.mTargetModule.getId());
			Serialization.serializeQuaternion(shipNode, "original-rotation", this.mOriginalRotation);
			Serialization.serializeQuaternion(shipNode, "final-rotation", this.mFinalRotation);
			Serialization.serializeInt(shipNode, "size", (int)this.mSize);
			Serialization.serializeBool(shipNode, "intruders", this.mIntruders);
			Serialization.serializeVector3(shipNode, "velocity", this.mVelocity);
		}

		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			this.mStateTime = Serialization.deserializeFloat(node["state-time"]);
			this.mState = (LandingShip.State)Serialization.deserializeInt(node["state"]);
			// The id is resolved through Construction.find and cast to Module.
			this.mTargetModule = (Module)Construction.find(Serialization.deserializeInt(node["target-module"]));
			this.mOriginalRotation = Serialization.deserializeQuaternion(node["original-rotation"]);
			this.mFinalRotation = Serialization.deserializeQuaternion(node["final-rotation"]);
			this.mSize = (LandingShip.Size)Serialization.deserializeInt(node["size"]);
			this.mIntruders = Serialization.deserializeBool(node["intruders"]);
			this.mVelocity = Serialization.deserializeVector3(node["velocity"]);
		}

		public void setIntruders()
		{
			this.mIntruders = true;
		}
	}
}
