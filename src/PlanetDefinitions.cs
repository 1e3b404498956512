/*
 * Describes one planet for the editor: its art, terrain generation values, satellites, backdrop
 * distances and day length. Satellite groups the prefab, speed and distance of one orbiting body.
 * The definition hands out its environment settings through a component lookup.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    [Serializable]
    public class Satellite
    {
        public GameObject Prefab;
        public float Speed;
        public float Distance;
    }

    public class PlanetDefinition : MonoBehaviour
    {
        // Resources
        [Header("Resources")]
        public Texture2D LoadingBackground;
        public Material MaterialSkydomeClose;
        public GameObject ColonyShipDust;
        public GameObject BotDust;
        public GameObject Prefab;
        public GameObject TitleScene;
        public GameObject SunFlare;
        public GameObject MeteorCrater;
        public GameObject EnvironmentParameters;
        public GameObject[] DetailMeshes;
        public GameObject[] CentralRocks;
        public GameObject[] SideRocks;
        public GameObject[] Backdrops;

        // Generation
        [Header("Terrain"), Range(0.0f, 1.0f)]
        public float CraterDensity;
        [Range(0.0f, 1.0f)]
        public float LiquidAmount;
        public Color LiquidColor;
        public float TerrainHeightOffset;

        // Miscellaneous
        [Header("Misc")]
        public bool Locked;

        public Satellite[] Satellites;

        [Range(-0.5f, 0.5f), Tooltip("This makes more distant places higher or lower")]
        public float DistantHeightOffset = 0.2f;
        [Range(1000.0f, 4000.0f)]
        public float BackdropCloseDistance = 1420.0f;
        [Range(1000.0f, 4000.0f)]
        public float BackdropFarDistance = 2500.0f;
        public Vector3 BackdropScale = Vector3.one;
        public float TerrainHeightMultiplier = 1.0f;

        public float DayHours = 12.0f;
        public float NightHours = 8.0f;

        public EnvironmentParameters getEnvironmentParameters()
        {
            // Here EnvironmentParameters names the GameObject field, while the generic argument
            // names the component type. The call returns that object's EnvironmentParameters
            // component, or null if it has none.
            return EnvironmentParameters.GetComponent<EnvironmentParameters>();
        }
    }
}
