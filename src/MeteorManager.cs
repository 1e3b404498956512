/*
 * Spawns falling meteors at a fixed interval while the current planet has any meteor risk. Each
 * meteor's prefab, size, position, velocity and spin come from a System.Random seeded by the head
 * of a queue of cached seeds. update accumulates time and calls spawnMeteor, which resets the
 * timer, consumes the seed and refills the queue to thirty. serialize writes the seed queue and
 * deserialize restores it, so a reloaded game draws its next meteors from the same seeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    public class MeteorManager : Singleton<MeteorManager>
    {
        /// <summary>
        /// Seconds between meteors; the constructor doubles it to 30 on a planet with Low meteor
        /// risk.
        /// </summary>
        private const float MeteorFrequency = 15f;
        private const float MeteorRadius = 700f;
        private const int CachedSeeds = 30;

        private float mTime;
        private int mIndex;
        private float mMeteorFrequency;
        /// <summary>
        /// Seeds for upcoming meteors, consumed from index 0 and topped up to CachedSeeds by
        /// generateSeeds.
        /// </summary>
        private List<int> mSeeds = new List<int>();
        private List<GameObject> mMeteors = new List<GameObject>();
        private System.Random mSeedRandom = new System.Random();

        public MeteorManager()
        {
            mMeteorFrequency = MeteorFrequency;

            Planet currentPlanet = PlanetManager.getCurrentPlanet();
            if (currentPlanet.getMeteorRisk() == Planet.Quantity.Low)
            {
                mMeteorFrequency *= 2f;
            }

            generateSeeds();
        }

        public void update(float timeStep)
        {
            Planet currentPlanet = PlanetManager.getCurrentPlanet();
            if(currentPlanet.anyMeteorRisk())
            {
                // mTime is reset only inside spawnMeteor, so it keeps growing until a spawn
                // happens.
                mTime += timeStep;
                if (mTime > mMeteorFrequency)
                {
                    spawnMeteor();
                }
            }
        }

        public void spawnMeteor(Vector3 target = default(Vector3))
        {
            // A fresh generator from the seed makes every value drawn below repeat exactly for
            // that seed, as long as the draws keep the same order.
            System.Random rand = new System.Random(mSeeds[0]);
            ++mIndex;
            GameObject[] meteorPrefabs = ResourceList.getInstance().PrefabMeteors;

            GameObject meteor = GameObject.Instantiate(meteorPrefabs[rand.Next(0, meteorPrefabs.Length)]);
            Vector3 center = TerrainGenerator.getInstance().getCenter();
            meteor.setLayerRecursive(Constants.LayerMeteor);
            float randScale = Util.range(rand, 0.75f, 1.25f);
            meteor.transform.localScale = new Vector3(randScale, randScale, randScale);
            meteor.name = "Meteor " + mIndex;
            Rigidbody rb = meteor.GetComponent<Rigidbody>();

            // A zero vector means no target. The meteor then starts 200 units above a random point
            // up to 700 units from the terrain centre on each horizontal axis, falls at 80 to 100
            // units per second and drifts sideways by up to 100.
            if (target == default(Vector3))
            {
                meteor.transform.position = center + new Vector3(Util.range(rand, -MeteorRadius, MeteorRadius), 200f, Util.range(rand, -MeteorRadius, MeteorRadius));
                rb.velocity = new Vector3(Util.range(rand, -100f, 100f), -Util.range(rand, 80f, 100f), Util.range(rand, -100f, 100f));
            }
            else
            {
                // With a target, the meteor starts 200 units above a point within 200 units of it
                // on each horizontal axis and heads toward the target at 80 to 100 units per
                // second.
                meteor.transform.position = target + new Vector3(Util.range(rand, -200f, 200f), 200f, Util.range(rand, -200f, 200f));
                rb.velocity = (target - rb.position).normalized * Util.range(rand, 80f, 100f);
            }

            rb.angularVelocity = new Vector3(Util.range(rand, -10f, 10f), Util.range(rand, -10f, 10f), Util.range(rand, -10f, 10f));
            meteor.transform.localRotation = Quaternion.LookRotation(-rb.velocity.normalized);

            // The roll lies in 0..1, so an interception chance of 0.3 offers about three meteors
            // in ten to a laser. The debug switch makes every meteor eligible.
            if (Util.range(rand, 0f, 1f) <= Singleton<Colony>.getInstance().getDisasterInterceptionChance() ||
                Singleton<DebugManager>.getInstance().is100PercentInterceptionChance())
            {
                // Position two seconds ahead at the starting velocity, used to pick a laser.
                Vector3 predict = meteor.transform.position + rb.velocity * 2f;
                Module laser = Module.findLaser(predict);

                if (laser != null)
                {
                    laser.setTargetMeteor(meteor);
                }
            }

            // Resetting here also applies to meteors spawned with a target, which restarts the
            // countdown to the next random meteor.
            mTime = 0f;
            mSeeds.RemoveAt(0);
            generateSeeds();
            mMeteors.Add(meteor);
        }

        public void remove(GameObject meteor)
        {
            mMeteors.Remove(meteor);
            GameObject.Destroy(meteor);
        }

        public void serialize(XmlNode rootNode, string name)
        {
            if (PlanetManager.getCurrentPlanet().anyMeteorRisk())
            {
                XmlNode node = Serialization.createNode(rootNode, name);
                Serialization.serializeList(node, "seeds", mSeeds);
            }
        }

        public void deserialize(XmlNode node)
        {
            if (PlanetManager.getCurrentPlanet().anyMeteorRisk() && node != null && node["seeds"] != null)
            {
                // The loaded list replaces the queue as it is and is only topped up to thirty
                // after the next spawn.
                mSeeds = Serialization.deserializeList<int>(node["seeds"]);
            }
        }

        public override void destroy()
        {
            foreach (GameObject meteor in mMeteors)
            {
                GameObject.Destroy(meteor);
            }
        }

        private void generateSeeds()
        {
            while (mSeeds.Count < CachedSeeds)
            {
                mSeeds.Add(mSeedRandom.Next());
            }
        }
    }
}
