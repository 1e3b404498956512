/*
 * Spawns lightning bolts whose start and end points are each picked at random inside FieldBounds,
 * then passes them to the base class. An optional Light is switched off at Start, switched on
 * whenever a bolt is created, and each frame moved to the bounds centre with a flickering
 * intensity; nothing here switches it off again.
 */
using System;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningFieldScript : LightningBoltPrefabScriptBase
    {
        [Tooltip("The bounds to put the field in.")]
        public Bounds FieldBounds;

        [Tooltip("Optional light for the lightning field to emit")]
        public Light Light;

        /// <summary>
        /// Each axis is drawn separately, so points fill the whole box; a flat axis, where min
        /// equals max, always yields that single value.
        /// </summary>
        private Vector3 RandomPointInBounds()
        {
            // choose a random spot in the bounds
            float xVal = UnityEngine.Random.Range(FieldBounds.min.x, FieldBounds.max.x);
            float yVal = UnityEngine.Random.Range(FieldBounds.min.y, FieldBounds.max.y);
            float zVal = UnityEngine.Random.Range(FieldBounds.min.z, FieldBounds.max.z);
            return new Vector3(xVal, yVal, zVal);
        }

        protected override void Start()
        {
            base.Start();

            // make sure to disable light
            if (Light != null)
            {
                Light.enabled = false;
            }
        }

        protected override void Update()
        {
            base.Update();

            if (Light != null)
            {
                Light.transform.position = FieldBounds.center;

                // simulate some flickering
                Light.intensity = UnityEngine.Random.Range(2.8f, 3.2f);
            }
        }

        public override void CreateLightningBolt(LightningBoltParameters parameters)
        {
            // start and end are random
            parameters.Start = RandomPointInBounds();

            // Drawn independently of Start, so a bolt can be very short when both points land
            // close together.
            parameters.End = RandomPointInBounds();

            if (Light != null)
            {
                Light.enabled = true;
            }

            // call base
            base.CreateLightningBolt(parameters);
        }
    }
}
