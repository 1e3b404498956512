/*
 * Runs one meteor from flight to removal. Start plays a looping flight sound through the
 * positional source. The first collision comes either from physics or from the meteor dropping
 * below height zero. It finds the floor under the meteor, damages the closest construction it
 * lands on and notifies characters. It leaves a crater decal when nothing was near, then switches
 * to the impact sound. After impact a timer removes the meteor; before impact, laser fire can wear
 * it down and remove it instead.
 */
using UnityEngine;

namespace Planetbase
{
    // Componenet that attaches itself to the scene game objects for a meteor, taking care of destruction and damage, and playing the right sounds
    public class MeteorBehaviour : EnvironmentBehaviour
    {
        /// <summary>
        /// Used both as the sweep radius for direct hits and as the edge distance within which a
        /// construction counts as struck.
        /// </summary>
        private const float SphereRadius = 2.0f;
        /// <summary>
        /// This 8-unit sweep only decides whether a crater decal is left.
        /// </summary>
        private const float NearMissRadius = SphereRadius * 4;

        private bool mCollided = false;
        /// <summary>
        /// Seconds counted down only after impact; the meteor is removed when this reaches zero.
        /// </summary>
        private float mDestroyTimer = 20.0f;

        /// <summary>
        /// Laser hits take 7.5 per second of hit time, so a meteor lasts about 1.33 seconds under
        /// continuous fire.
        /// </summary>
        private float mIntegrity = 10.0f;

        void Start()
        {
            // This must come first, because init creates mAudioSource, which the next lines play
            // through.
            init();

            var meteorFly = SoundList.getInstance().MeteorFly;
            mAudioSource.play(meteorFly, true, Profile.getInstance().getSfxVolumeNormalized());

            // The filters are set from the camera distance at spawn and keep those values for the
            // whole flight.
            applyFilterParameters(meteorFly);
        }

        void Update()
        {
            if (mCollided)
            {
                mDestroyTimer -= Time.deltaTime;
                if (mDestroyTimer <= 0.0f)
                {
                    remove();
                }
            }

            // Destroy if out of bounds
            if (gameObject.transform.position.y < -100.0f)
            {
                remove();
            }

            // Early implementation of collider detection
            if(transform.position.y < 0.0f)
            {
                // Catches meteors that pass below y = 0 without a physics collision. The guard in
                // doCollision turns repeated calls in later frames into no-ops.
                doCollision();
            }
        }

        private void remove()
        {
            MeteorManager.getInstance().remove(gameObject);
        }

        void OnCollisionEnter()
        {
            doCollision();
        }

        void doCollision()
        {
            // The flag means collision handling runs once, whether OnCollisionEnter or the height
            // check gets there first.
            if (!mCollided)
            {
                mCollided = true;

                // Only do a collision if we collide with the floor, and take the chance to find meteor strike site
                Vector3 strikePoint, strikeNormal;
                // If no floor is found, there is no damage, no decal and no particle change, but
                // the sound still switches to the impact sound.
                if (PhysicsUtil.findFloor(gameObject.transform.position, out strikePoint, out strikeNormal))
                {
                    var hit = false;
                    RaycastHit closeHit;
                    // Sweeps the interior and exterior floor layers only.
                    const int CastLayerMask = Constants.LayerMaskInteriorFloors | Constants.LayerMaskExteriorFloors;
                    // The ray starts 20 units above the strike point and both casts run 40 units,
                    // so together they cover 20 units above and below it.
                    var ray = new Ray(strikePoint + Vector3.up * 20.0f, Vector3.down);
                    var constructionsHit = Physics.SphereCastAll(ray, SphereRadius, SphereRadius * 20, CastLayerMask);
                    var closeHitConstruction = Physics.SphereCast(ray, NearMissRadius, out closeHit,
                                                                  SphereRadius * 20, CastLayerMask);

                    Construction meteorHit = null;
                    var meteorHitDistance = float.MaxValue;
                    foreach (var constructionHit in constructionsHit)
                    {
                        var otherGameObject = constructionHit.collider.transform.root.gameObject;
                        var construction = Construction.find(otherGameObject);
                        if (construction != null)
                        {
                            var relation = construction.getPosition() - strikePoint;
                            // Distance from the construction's edge, using its long radius; it is
                            // negative when the strike point lies inside that radius. A
                            // construction 10 away with long radius 9 gives 1, under the limit of
                            // 2, while long radius 7 gives 3 and is ignored. The smallest
                            // qualifying value wins, so at most one construction takes damage.
                            var distance = relation.magnitude - construction.getLongRadius();
                            const float HitRadius = SphereRadius;
                            if (distance < HitRadius && distance < meteorHitDistance)
                            {
                                meteorHit = construction;
                                meteorHitDistance = distance;
                            }
                        }
                    }

                    if (meteorHit != null)
                    {
                        meteorHit.onImpact(ImpactType.Meteor);
                        hit = true;

                        // Disable the meteor showing
                        gameObject.GetComponent<Renderer>().enabled = false;
                    }

                    Character.onImpact(ImpactType.Meteor, strikePoint);

                    // Adjust height to match terrain, create the crater decal if needed
                    transform.position = strikePoint;
                    // Removing the Rigidbody stops physics, so the meteor stays where it was
                    // placed at the strike point.
                    Destroy(GetComponent<Rigidbody>());

                    // Crater
                    transform.GetChild(0).gameObject.SetActive(true);

                    // Disable all the subemitters
                    var children = transform.GetChild(1).gameObject.GetComponentsInChildren<ParticleSystem>();
                    // Relies on the prefab's first child being the crater and its second child
                    // holding the emitters. Turning emission off lets particles already emitted
                    // fade out instead of vanishing at once.
                    foreach (var child in children)
                    {
                        child.enableEmission = false;
                    }

                    // Create crater if it didn't impact something
                    if (!(hit || closeHitConstruction || strikePoint.y >= 0.5f))
                    {
                        // Get planet meteor crater decal
                        var meteorCrater = PlanetManager.getCurrentPlanet().getDefinition().MeteorCrater;
                        // Reached only when there was no direct hit, nothing inside the wider
                        // sweep, and a strike point below 0.5 in height. If the planet defines no
                        // crater, none is made.
                        if (meteorCrater != null)
                        {
                            var crater = Instantiate(meteorCrater);

                            crater.transform.position = strikePoint;
                            crater.transform.up = strikeNormal;
                            // Parented to the meteor with its world position kept, so it stays at
                            // the strike point while sitting under the meteor in the hierarchy.
                            crater.transform.SetParent(transform, true);
                        }
                    }
                }

                // Stop the flying sound and play the impact sound
                mAudioSource.Stop();
                var meteorHitSound = SoundList.getInstance().MeteorHit;
                // The filters are computed again because the meteor now sits at the strike point,
                // usually at a different distance from the camera than at spawn.
                applyFilterParameters(meteorHitSound);
                mAudioSource.play(meteorHitSound, false, Profile.getInstance().getSfxVolumeNormalized());
            }
        }

        public void laserHit(Module module, float timeStep)
        {
            // Once landed, the meteor cannot be shot down; only the timer removes it.
            if (!mCollided)
            {
                mIntegrity -= timeStep * 7.5f;
                if (mIntegrity <= 0.0f)
                {
                    remove();
                    // Clears the firing module's target so that it no longer refers to this
                    // meteor.
                    module.setTargetMeteor(null);
                }
            }
        }

        /// <summary>
        /// Both getters return templates from the resource list; they supply the near and far
        /// filter values for the flight and impact sounds alike.
        /// </summary>
        public override GameObject getNearEffects()
        {
            return ResourceList.getInstance().PrefabMeteorSoundEffectsNear;
        }

        public override GameObject getFarEffects()
        {
            return ResourceList.getInstance().PrefabMeteorSoundEffectsFar;
        }
    }
}
