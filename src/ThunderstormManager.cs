/*
 * Spawns lightning strikes while the current planet has thunderstorm risk. Storm intensity rises
 * and falls as a sine wave of colony game time, and the strike countdown only runs while intensity
 * is above 0.5. Each strike's position and the delay to the next strike come from a System.Random
 * seeded by the head of a cached seed queue, which is then consumed and refilled to thirty. A
 * strike landing within an operational lightning rod's horizontal action radius is moved onto that
 * rod.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    public class ThunderstormManager : Singleton<ThunderstormManager>
    {
        private const float ThunderFrequency    = 4f;
        private const float ThunderVariance     = 2f;
        private const float ThunderstormScale   = 0.01f;
        private const int   CachedSeeds         = 30;

        private int mIndex;
        /// <summary>
        /// Counts down to the next strike and starts at 4, so the first strike comes after 4 units
        /// of intense storm.
        /// </summary>
        private float mTime = ThunderFrequency;
        private float mThunderFrequency;
        private float mStormIntensity;
        private List<int> mSeeds = new List<int>();
        private List<GameObject> mThunders = new List<GameObject>();
        private System.Random mSeedRandom = new System.Random();

        public ThunderstormManager()
        {
            mThunderFrequency = ThunderFrequency;

            Planet currentPlanet = PlanetManager.getCurrentPlanet();
            if (currentPlanet.getThunderstormRisk() == Planet.Quantity.Low)
            {
                // Low risk doubles the base delay from 4 to 8.
                mThunderFrequency *= 2f;
            }

            generateSeeds();
        }

        public void update(float timeStep)
        {
            if (PlanetManager.getCurrentPlanet().getThunderstormRisk() != Planet.Quantity.None)
            {
                // Uses the intensity from the previous call, because it is only recomputed after
                // this check.
                if (mStormIntensity > 0.5f)
                {
                    mTime -= timeStep;
                    if (mTime < 0f)
                    {
                        spawnThunder();
                    }
                }

                updateStormIntensity();
            }
        }

        private void updateStormIntensity()
        {
            if (PlanetManager.getCurrentPlanet().getThunderstormRisk() != Planet.Quantity.None)
            {
                double currentTime = Singleton<Colony>.getInstance().getGameTime();
                // The result stays in 0..1. At game time 0 it is about 0.15; it exceeds 0.5
                // roughly between 236 and 550 and peaks at 1 near 393.
                mStormIntensity = (float)Math.Sin(currentTime * ThunderstormScale - Mathf.PI * 0.75) * 0.5f + 0.5f; // Storm period is equal to 2 * pi / scale (about 600)
            }
            else
            {
                mStormIntensity = 0f;
            }
        }

        public void spawnThunder(Vector3 target = default(Vector3))
        {
            ++mIndex;
            System.Random rand = new System.Random(mSeeds[0]);
            GameObject thunder = GameObject.Instantiate(ResourceList.getInstance().Thunder);

            if (target == default(Vector3))
            {
                float spawnRange = 2000f;
                // Random strikes fall in a 2000 by 2000 square that starts at the world origin, at
                // height zero.
                target = new Vector3(Util.range(rand, 0f, spawnRange), 0f, Util.range(rand, 0f, spawnRange));
            }

            Module lightningRod = processLightningRods(target);
            if (lightningRod != null)
            {
                // The strike is placed three quarters of the way up the rod.
                target = lightningRod.getPosition() + Vector3.up * lightningRod.getHeight() * 0.75f;
                thunder.GetComponent<ThunderBehaviour>().setLightningRod(lightningRod);
            }

            thunder.transform.position = target;
            thunder.name = "Thunder " + mIndex;
            // The delay shrinks as intensity grows. With base 4 and intensity 1 it is 4 × 0.5 = 2,
            // plus a random −2..2, giving 0 to 4; at intensity 0.6 the base part is 3.6.
            mTime = mThunderFrequency * Mathf.Clamp01(1.5f - mStormIntensity) + Util.range(rand, -ThunderVariance, ThunderVariance);
            mSeeds.RemoveAt(0);
            generateSeeds();
            mThunders.Add(thunder);
        }

        private Module processLightningRods(Vector3 target)
        {
            // Check for a lightning rod in the area
            Module lightningRod = Module.findClosestModule(target, Module.Category.LightningRod);
            if (lightningRod != null && lightningRod.isOperational())
            {
                // Only horizontal distance is measured, so the strike's height does not affect
                // whether the rod catches it.
                Vector3 horizontalOffset = lightningRod.getPosition() - target;
                horizontalOffset.y = 0;
                float horizontalDistance = horizontalOffset.magnitude;

                // Determine whether it's within range
                if(horizontalDistance < lightningRod.getActionRadius())
                {
                    return lightningRod;
                }
            }

            return null;
        }

        public void remove(GameObject thunder)
        {
            mThunders.Remove(thunder);
            GameObject.Destroy(thunder);
        }

        public void serialize(XmlNode rootNode, string name)
        {
            if (PlanetManager.getCurrentPlanet().anyThunderstormRisk())
            {
                XmlNode node = Serialization.createNode(rootNode, name);
                Serialization.serializeList(node, "thunder-seeds", mSeeds);
            }

            // Recomputed so intensity matches the current game time; deserialize does the same
            // before the next update.
            updateStormIntensity();
        }

        public void deserialize(XmlNode node)
        {
            if (PlanetManager.getCurrentPlanet().anyThunderstormRisk() && node != null && node["thunder-seeds"] != null)
            {
                mSeeds = Serialization.deserializeList<int>(node["thunder-seeds"]);
            }

            updateStormIntensity();
        }

        public override void destroy()
        {
            foreach (GameObject thunder in mThunders)
            {
                GameObject.Destroy(thunder);
            }
        }

        private void generateSeeds()
        {
            while (mSeeds.Count < CachedSeeds)
            {
                mSeeds.Add(mSeedRandom.Next());
            }
        }

        public float getStormIntensity() { return mStormIntensity; }
    }
}
