// Stands in for the lightning effects package's base classes that src/DigitalRuby/ThunderAndLightning extends
// (LightningBoltScript, LightningBoltPrefabScriptBase, LightningBoltPrefabScript, LightningBoltParameters).
// Bolts are created on the prefab script's timer with their parameters computed; nothing is drawn: a created bolt
// is only kept until its lifetime has passed.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    /// <summary>Where one bolt runs and how long it stays.</summary>
    public class LightningBoltParameters
    {
        public Vector3 Start;
        public Vector3 End;
        /// <summary>Seconds the bolt stays.</summary>
        public float LifeTime = 0.5f;
    }

    /// <summary>Keeps the bolts created through it until their lifetime has passed.</summary>
    public class LightningBoltScript : MonoBehaviour
    {
        readonly List<LightningBoltParameters> mBolts = new List<LightningBoltParameters>();

        /// <summary>Nothing to set up here; derived scripts set up in their overrides.</summary>
        protected virtual void Start()
        {
        }

        /// <summary>Ages the live bolts and drops the expired ones.</summary>
        protected virtual void Update()
        {
            foreach (LightningBoltParameters bolt in mBolts)
            {
                bolt.LifeTime -= Time.deltaTime;
            }
            mBolts.RemoveAll(bolt => bolt.LifeTime <= 0f);
        }

        public virtual void CreateLightningBolt(LightningBoltParameters parameters)
        {
            mBolts.Add(parameters);
        }
    }

    /// <summary>Creates a bolt at once and then one every IntervalMinimum..IntervalMaximum seconds.</summary>
    public class LightningBoltPrefabScriptBase : LightningBoltScript
    {
        public float IntervalMinimum = 0.05f;
        public float IntervalMaximum = 0.1f;

        float mNextBoltTime;

        protected override void Update()
        {
            base.Update();
            mNextBoltTime -= Time.deltaTime;
            if (mNextBoltTime <= 0f)
            {
                mNextBoltTime = UnityEngine.Random.Range(IntervalMinimum, IntervalMaximum);
                CreateLightningBolt(new LightningBoltParameters());
            }
        }
    }

    /// <summary>Bolts run from Source to Destination (this object's position for a missing end).</summary>
    public class LightningBoltPrefabScript : LightningBoltPrefabScriptBase
    {
        public GameObject Source;
        public GameObject Destination;

        public override void CreateLightningBolt(LightningBoltParameters parameters)
        {
            parameters.Start = (Source != null ? Source : gameObject).transform.position;
            parameters.End = (Destination != null ? Destination : gameObject).transform.position;
            base.CreateLightningBolt(parameters);
        }
    }
}
