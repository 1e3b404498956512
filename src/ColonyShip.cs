using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// The ship that brings the starting crew and resources. It descends onto the landing site,
	/// opens its door, unloads everything and then stays on the ground until it is recycled.
	/// </summary>
	public class ColonyShip : Ship
	{
		private enum State
		{
			Descending,
			OpeningDoor,
			Done
		}

		private const float Radius = 7.0f;

		private const float DoorTime = 3.0f;

		private const int RecycleMetal = 20;

		private const int RecycleBioplastic = 10;

		private GameObject mModel;
		private State mState;
		private float mStateTime;
		private Vector3 mTarget;

		/// <summary>
		/// Cargo still on board; null once unloaded.
		/// </summary>
		private ResourceAmounts mResources;

		private List<ParticleSystemData> mEngineParticles = new List<ParticleSystemData>();

		/// <summary>
		/// New game: the ship starts at position with a random heading, lands on target, and the
		/// intro cinematic follows it down.
		/// </summary>
		public static ColonyShip create(Vector3 position, Vector3 target, ResourceAmounts resources)
		{
			ColonyShip ship = new ColonyShip();
			ship.mTarget = target;
			ship.mResources = resources;
			ship.mObject.transform.position = position;
			ship.mObject.transform.rotation = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f);
			ship.createModel();
			CameraManager.getInstance().setCinematic(new IntroCinemetic(ship));
			return ship;
		}

		/// <summary>
		/// Puts a colony engine particle system on each object tagged ShipEngine and a small one on
		/// each object tagged ShipEngineSmall. The title scene uses it for its ship as well.
		/// </summary>
		public static void addColonyEngineParticles(GameObject ship, List<ParticleSystemData> particles)
		{
			addEngineParticles(ship.findTaggedObjects("ShipEngine"), ResourceList.getInstance().Particles.ColonyEngine, particles);
			addEngineParticles(ship.findTaggedObjects("ShipEngineSmall"), ResourceList.getInstance().Particles.ColonyEngineSmall, particles);
		}

		private static void addEngineParticles(List<GameObject> engines, GameObject prefab, List<ParticleSystemData> particles)
		{
			foreach (GameObject engine in engines)
			{
				ParticleSystemData particleSystemData = ParticleManager.getInstance().create(prefab);
				particleSystemData.getGameObject().transform.SetParent(engine.transform, false);
				particles.Add(particleSystemData);
			}
		}

		private void createModel()
		{
			mModel = Object.Instantiate(ResourceList.getInstance().Ships.Colony);
			mModel.name = "Colony Ship Model";
			mModel.transform.SetParent(mObject.transform, false);
			mModel.disablePhysics();
			mObject.setLayerRecursive(Constants.LayerShips);
			addColonyEngineParticles(mModel, mEngineParticles);
			setEnginesActive(mState == State.Descending);
		}

		private void setEnginesActive(bool active)
		{
			for (int i = 0; i < mEngineParticles.Count; ++i)
			{
				mEngineParticles[i].setEmissionEnabled(active);
			}
		}

		private void setState(State state)
		{
			mState = state;
			mStateTime = 0.0f;
		}

		public override void update(float timeStep)
		{
			mStateTime += timeStep;
			if (mState == State.Descending)
			{
				updateDescent(timeStep);
			}
			else if (mState == State.OpeningDoor && mStateTime > DoorTime)
			{
				unload();
				setState(State.Done);
			}
			base.update(timeStep);
		}

		/// <summary>
		/// Falls at up to 20 units a second and brakes over the last 40 units, covering half the
		/// remaining distance per second but never less than 1 unit a second. From 100 units up it
		/// lands in about 11 seconds.
		/// </summary>
		private void updateDescent(float timeStep)
		{
			Vector3 offset = mTarget - mObject.transform.position;
			float distance = offset.magnitude;
			float step = Mathf.Clamp(distance * 0.5f, 1.0f, 20.0f) * timeStep;
			if (step >= distance)
			{
				mObject.transform.position = mTarget;
				onLanded();
			}
			else
			{
				mObject.transform.position += offset * (step / distance);
				if (!mAudioSource.isPlaying && distance < 25.0f && distance > 5.0f)
				{
					mAudioSource.play(SoundList.getInstance().ShipEngineLanding, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized());
				}
			}
		}

		/// <summary>
		/// The ship blocks the navigation under it from touchdown until it is recycled.
		/// </summary>
		private void onLanded()
		{
			setState(State.OpeningDoor);
			setEnginesActive(false);
			NavigationGraph.getExterior().addBlocker(getPosition(), Radius);
			playAnimation("door_open");
			mAudioSource.play(SoundList.getInstance().ShipAirRelease, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized());
		}

		private void playAnimation(string name)
		{
			Animation animation = mModel.GetComponent<Animation>();
			if (animation != null)
			{
				foreach (AnimationState animationState in animation)
				{
					if (animationState.name.Contains(name))
					{
						animation.Play(animationState.name);
					}
				}
			}
		}

		/// <summary>
		/// The planet's starting crew steps out in rows of five behind the ship; the resources are
		/// laid out in rows of ten on its right. Inmaterial resources go straight to the colony.
		/// </summary>
		private void unload()
		{
			int index = 0;
			foreach (SpecializationCount specializationCount in PlanetManager.getCurrentPlanet().getStartingSpecializations())
			{
				for (int i = 0; i < specializationCount.getCount(); ++i, ++index)
				{
					Vector3 position = getPosition() - getDirection() * (Radius + 1.5f + index / 5) + getTransform().right * (index % 5 - 2);
					Character.create(specializationCount.getSpecialization(), findFloor(position), Location.Exterior);
				}
			}

			index = 0;
			foreach (ResourceAmount resourceAmount in mResources)
			{
				if (resourceAmount.getResourceType().isInmaterial())
				{
					Resource.addInmaterialResource(resourceAmount);
					continue;
				}
				for (int i = 0; i < resourceAmount.getAmount(); ++i, ++index)
				{
					Vector3 position = getPosition() + getTransform().right * (Radius + 1.5f + index / 10) + getDirection() * (index % 10 - 4.5f);
					Resource.create(resourceAmount.getResourceType(), findFloor(position), Location.Exterior).drop(Resource.State.Idle);
				}
			}
			mResources = null;
		}

		private static Vector3 findFloor(Vector3 position)
		{
			Vector3 floor;
			return PhysicsUtil.findFloor(position + Vector3.up * 10.0f, out floor) ? floor : position;
		}

		/// <summary>
		/// Set once the crew and cargo are out; the intro cinematic ends after it.
		/// </summary>
		public bool isDone()
		{
			return mState == State.Done;
		}

		/// <summary>
		/// Listed as recyclable always, but enabled only once unloaded and when the challenge
		/// allows it.
		/// </summary>
		public override bool isDeleteable(out bool buttonEnabled)
		{
			buttonEnabled = isDone() && !Singleton<ChallengeManager>.getInstance().isGameplayModifierActive(GameplayModifierType.DisableColonyShipRecycling);
			return true;
		}

		public override ResourceAmounts calculateRecycleAmounts()
		{
			ResourceAmounts amounts = new ResourceAmounts();
			amounts.add(ResourceTypeList.MetalInstance, RecycleMetal);
			amounts.add(ResourceTypeList.BioplasticInstance, RecycleBioplastic);
			return amounts;
		}

		public override void destroy()
		{
			if (mState != State.Descending)
			{
				NavigationGraph.getExterior().removeBlocker(getPosition(), Radius);
			}
			base.destroy();
		}

		protected override void end()
		{
			ParticleManager.getInstance().destroy(mEngineParticles);
			base.end();
		}

		public override string getName()
		{
			return StringList.get("colony_ship");
		}

		public override GameObject getSelectionModel()
		{
			return mModel;
		}

		public override float getRadius()
		{
			return Radius;
		}

		protected override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			XmlNode node = parent.LastChild;
			Serialization.serializeInt(node, "state", (int)mState);
			Serialization.serializeVector3(node, "target", mTarget);
			if (mResources != null)
			{
				mResources.serialize(node, "resources");
			}
		}

		/// <summary>
		/// Rebuilds the model, and the navigation blocker if the ship had landed.
		/// </summary>
		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			mState = (State)Serialization.deserializeInt(node["state"]);
			mTarget = Serialization.deserializeVector3(node["target"]);
			XmlNode resourcesNode = node["resources"];
			if (resourcesNode != null)
			{
				mResources = new ResourceAmounts();
				mResources.deserialize(resourcesNode);
			}
			createModel();
			if (mState != State.Descending)
			{
				NavigationGraph.getExterior().addBlocker(getPosition(), Radius);
			}
		}
	}
}
