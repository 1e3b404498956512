/*
 * Wraps an instantiated particle prefab together with every ParticleSystem in it and its children,
 * and tracks these wrappers through their lifetime. Systems made by create are active and are
 * paused or resumed when the time scale changes. stop and autoDelete detach a system from its
 * parent and move it to a stopped list; stop also turns emission off. update later destroys a
 * stopped system once none of its particles are alive, so effects fade out instead of vanishing.
 * clear reports active systems that are still registered and destroys the stopped ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class ParticleSystemData 
    {
        private GameObject mGameObject;
        private ParticleSystem[] mSystems;

        public ParticleSystemData(GameObject gameObject)
        {
            mGameObject = gameObject;
            // Collects the systems on this object and all its children, so one wrapper controls a
            // composite effect.
            mSystems = gameObject.GetComponentsInChildren<ParticleSystem>();

            if (mSystems == null || mSystems.Length == 0) {
                Debug.LogError("Object has no valid particle systems: " + mGameObject.name);
            }
        }

        public void destroy()
        {
            GameObject.Destroy(mGameObject);
        }

        /// <summary>
        /// Only emission is turned off, so particles already emitted live out their lifetime;
        /// isFinished reports when they are gone.
        /// </summary>
        public void stop()
        {
            for (int i = 0; i < mSystems.Length; i++)
            {
                mSystems[i].enableEmission = false;
            }
        }

        /// <summary>
        /// True once every system has zero live particles, and also for an empty array.
        /// </summary>
        public bool isFinished()
        {
            for (int i = 0; i < mSystems.Length; ++i)
            {
                if (mSystems[i].particleCount > 0) { return false; }
            }

            return true;
        }

        /// <summary>
        /// timeScale is not used, only the paused flag. Playing systems are paused; when unpaused,
        /// any system that is not playing is played.
        /// </summary>
        public void onTimeScaleChanged(float timeScale, bool paused)
        {
            for (int i = 0; i < mSystems.Length; i++)
            {
                ParticleSystem psystem = mSystems[i];
                if (psystem != null)
                {
                    if (paused && psystem.isPlaying) { mSystems[i].Pause(); }
                    else if (!paused && !psystem.isPlaying) { mSystems[i].Play(); }
                }
            }
        }

        public void setEmissionEnabled(bool enabled)
        {
            for (int i = 0; i < mSystems.Length; i++)
            {
                if (mSystems[i] != null)
                {
                    mSystems[i].enableEmission = enabled;
                }
            }
        }

        public GameObject getGameObject() { return mGameObject; }
        /// <summary>
        /// Reads the first system only, so it throws if the object had no particle systems.
        /// </summary>
        public float getEmissionRate() { return mSystems[0].emissionRate; }
        public bool isEmissionEnabled() { return mSystems[0].enableEmission; }

        public void setEmissionRate(float rate)
        {
            for (int i = 0; i < mSystems.Length; i++)
            {
                mSystems[i].emissionRate = rate;
            }
        }

        public void setName(string name)
        {
            mGameObject.name = name;
        }
    }

    public class ParticleManager : Singleton<ParticleManager>
    {
        // Reference equality is used in hashset by default, so that is still very fine.
        private HashSet<ParticleSystemData> mParticleSystems = new HashSet<ParticleSystemData>();
        /// <summary>
        /// Systems that were stopped or handed over for auto-deletion; they are no longer in
        /// mParticleSystems.
        /// </summary>
        private List<ParticleSystemData> mStoppedSystems = new List<ParticleSystemData>();

        public ParticleManager() {}

        public ParticleSystemData create(GameObject prefab)
        {
            GameObject newObject = GameObject.Instantiate(prefab);
            ParticleSystemData currentSystem = new ParticleSystemData(newObject);

            mParticleSystems.Add(currentSystem);
            return currentSystem;
        }

        public void update(float timeStep)
        {
            // The count is taken once and the loop breaks after one removal, so each call destroys
            // at most one finished system and later ones wait for following updates.
            for (int i = mStoppedSystems.Count, j = 0; j < i; j++)
            {
                if (mStoppedSystems[j].isFinished())
                {
                    mStoppedSystems[j].destroy();
                    mStoppedSystems.RemoveAt(j);
                    break;
                }
            }
        }

        public void onTimeScaleChanged(float timeScale, bool paused)
        {
            foreach (ParticleSystemData element in mParticleSystems)
            {
                element.onTimeScaleChanged(timeScale, paused);
            }
        }

        public void destroy(ParticleSystemData particleSystemData)
        {
            mParticleSystems.Remove(particleSystemData);
            particleSystemData.destroy();
        }

        public void destroy(IEnumerable<ParticleSystemData> particleSystems)
        {
            foreach (ParticleSystemData particleSystemData in particleSystems)
            {
                this.destroy(particleSystemData);
            }
        }

        public void stop(ParticleSystemData particleSystemData)
        {
            GameObject gameObject = particleSystemData.getGameObject();
            if (gameObject != null)
            {
                // Once detached, the effect is not destroyed along with its former parent, so its
                // particles can fade out where they are.
                gameObject.transform.parent = null;
                mStoppedSystems.Add(particleSystemData);
                particleSystemData.stop();
            }

            // Removed from the active set even when its object is already gone; in that case it is
            // not queued either.
            mParticleSystems.Remove(particleSystemData);
        }

        /// <summary>
        /// Like stop, but emission keeps running, so the system is destroyed only when its
        /// particles reach zero on their own, as with a one-shot burst.
        /// </summary>
        public void autoDelete(ParticleSystemData particleSystemData)
        {
            GameObject gameObject = particleSystemData.getGameObject();
            if (gameObject != null)
            {
                gameObject.transform.parent = null;
                mStoppedSystems.Add(particleSystemData);
            }

            mParticleSystems.Remove(particleSystemData);
        }

        public void stop(IEnumerable<ParticleSystemData> particleSystems)
        {
            foreach (ParticleSystemData particleSystemData in particleSystems)
            {
                this.stop(particleSystemData);
            }
        }

        public void autoDelete(IEnumerable<ParticleSystemData> particleSystems)
        {
            foreach (ParticleSystemData particleSystemData in particleSystems)
            {
                this.autoDelete(particleSystemData);
            }
        }

        public void clear()
        {
            // Active systems that are still registered are only named in the error and are not
            // destroyed. Stopped ones are destroyed below whether or not they have finished.
            if (mParticleSystems.Count > 0)
            {
                string names = string.Empty;
                foreach (ParticleSystemData element in mParticleSystems)
                {
                    names = names + element.getGameObject().name + " ";
                }

                Debug.LogError("Particle manager should be empty, and we still have: " + names);
            }

            for (int i = 0; i < mStoppedSystems.Count; i++)
            {
                mStoppedSystems[i].destroy();
            }

            mStoppedSystems.Clear();
        }
    }
}
