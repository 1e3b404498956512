/*
 * Drives a single lightning strike. On Start it aims a lightning bolt from a point high above down
 * onto this object. Update then counts down ten seconds, plays the thunder sound, and either
 * recharges a set lightning rod's grid or hits the terrain, nearby construction and characters.
 * Once the countdown passes zero it asks ThunderstormManager to remove the object. setLightningRod
 * decides which branch runs, so it must be called before those thresholds pass.
 */
using DigitalRuby.ThunderAndLightning;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Only [slightly] destructive with some particle and sound effects
	/// </summary>
	public class ThunderBehaviour : EnvironmentBehaviour
	{
		#region Unity Members

		private void Start()
		{
			init();

			var prefab = GetComponentInChildren<LightningBoltPrefabScript>();

			GameObject emptyGameObject = new GameObject();
			emptyGameObject.transform.parent = transform;
			// The bolt source sits 100 units above the strike point plus a horizontal offset from
			// MathUtil.randFlatVector(50f), and is parented to this object.
			emptyGameObject.transform.position = transform.position + 100f * Vector3.up + MathUtil.randFlatVector(50f);

			prefab.Destination = gameObject;
			prefab.Source = emptyGameObject;
		}
		
		private void Update()
		{
			// Thresholds count time since spawn. With ThunderTime 10, the sound plays once mTime
			// drops below 9.6 (0.4 s), the collision below 9.4 (0.6 s) and the rod recharge below
			// 9.25 (0.75 s). Each flag makes its step run only once.
			mTime -= Time.deltaTime;

			if(mTime < 0f)
			{
				Singleton<ThunderstormManager>.getInstance().remove(gameObject);
			}

			if(!mSoundPlayed && mTime < ThunderTime - 0.4f)
			{
				var sound = mLightningRod != null ? SoundList.getInstance().ThunderAbsorved : SoundList.getInstance().Thunder;
				
				applyFilterParameters(sound);
				mAudioSource.play(sound, false, Singleton<Profile>.getInstance().getSfxVolumeNormalized());

				mSoundPlayed = true;
			}

			if(!mRechargeDone && mLightningRod != null && mTime < ThunderTime - 0.75f)
			{
				mRechargeDone = true;

				if(mLightningRod != null)
				{
					mLightningRod.rechargeGrid();
				}
			}
			
			// Terrain and construction impact happen only without a rod; with one, the grid
			// recharge above takes its place.
			if(!mCollisionDone && mLightningRod == null && mTime < ThunderTime - 0.6f)
			{
				mCollisionDone = true;
				
				doCollision(gameObject.transform.position);
			}
		}
		
		#endregion
		
		#region Public Members
		
		public void setLightningRod(Module lightningRod)
		{
			mLightningRod = lightningRod;
		}
		#endregion

		#region Private Members

		private void doCollision(Vector3 target)
		{
			Vector3 floorPosition, floorNormal;
			
			if(PhysicsUtil.findFloor(target, out floorPosition, out floorNormal, Constants.LayerMaskTerrain))
			{
				const int filterGroups = 4198400;
				Ray ray = new Ray(floorPosition + 20f * Vector3.up, Vector3.down);
				// The cast uses radius 40 and travels SphereRadius from 20 units above the floor,
				// gathering colliders over a wide area; the distance check below narrows the
				// result.
				var hits = Physics.SphereCastAll(ray, 40f, SphereRadius, filterGroups);

				Construction closestConstruction = null;
				float closestDistance = float.MaxValue;
				
				for(int i = 0; i < hits.Length; ++i)
				{
					var hit = hits[i];
					var gameObject = hit.collider.transform.root.gameObject;
					var construction = Construction.find(gameObject);
					
					if(construction != null)
					{
						// Distance is measured from the construction's center minus its long
						// radius. A construction 10 away with long radius 9 scores 1 and qualifies
						// under SphereRadius 2; only the closest qualifier is hit.
						float distance = (construction.getPosition() - floorPosition).magnitude - construction.getLongRadius();

						if(distance < SphereRadius && distance < closestDistance)
						{
							closestConstruction = construction;
							closestDistance = distance;
						}
					}
				}
				
				if(closestConstruction != null)
				{
					closestConstruction.onImpact(ImpactType.Lightning);
				}
				
				// Characters are notified at the floor point whenever the floor is found, whether
				// or not a construction was hit; if findFloor fails, nothing is hit.
				Character.onImpact(ImpactType.Lightning, floorPosition);
			}
		}
		
		public override GameObject getNearEffects()
		{
			return ResourceList.getInstance().PrefabThunderSoundEffectsNear;
		}
		
		public override GameObject getFarEffects()
		{
			return ResourceList.getInstance().PrefabThunderSoundEffectsFar;
		}
		#endregion

		#region Public Fields
		private const float ThunderTime = 10f;

		private float SphereRadius = 2f;
		
		#endregion

		#region Private Fields
		private float mTime = ThunderTime;
		private Module mLightningRod;
		private LightningBoltScript mBolt;
		
		private bool mSoundPlayed;
		private bool mCollisionDone;
		private bool mRechargeDone;
		
		#endregion
	}
}
