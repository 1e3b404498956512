/*
 * Collects game-wide constants: Unity layer numbers and the bit masks built from them, render
 * queue values, GameObject tag strings, an input axis name, distances at which groups of objects
 * are drawn, and the minimum screen resolution. It also has one helper that turns a Location into
 * a localized name. The tag and axis strings must match names set up in the Unity project. Unity
 * rejects lookups by a tag that is not defined, and reading an axis that is not configured raises
 * an error.
 */
using UnityEngine;

namespace Planetbase
{
    // General game constants
    public class Constants
    {
        //
        // Constants
        //

        // Layers as defined by Unity, but easier to access
        public const int LayerIgnoreRaycasts = 2;
        /// <summary>
        /// Layers 8 to 23 are in the user range of Unity's 32 layers, and layer 2 is Unity's
        /// built-in Ignore Raycast layer.
        /// </summary>
        public const int LayerTerrain = 8;
        public const int LayerMeteor = 9;
        public const int LayerResources = 10;
        public const int LayerConstructions = 11;
        public const int LayerInteriorFloors = 12;
        public const int LayerProps = 13;
        public const int LayerCharacters = 14;
        public const int LayerComponents = 15;
        public const int LayerShips = 16;
        public const int LayerExteriorCharacters = 17;
        public const int LayerSkydome = 18;
        public const int LayerTerrainRocks = 19;
        public const int LayerBackdrops = 20;
        public const int LayerTextRendering = 21;
        public const int LayerExteriorFloors = 22;
        public const int LayerLiquid = 23;

        // Layer masks as defined by Unity, but easier to access
        public const int LayerMaskTerrain = 1 << LayerTerrain;
        /// <summary>
        /// Each mask sets the single bit for its layer, so LayerTerrain 8 gives 256. Masks can be
        /// ORed together for raycasts.
        /// </summary>
        public const int LayerMaskResources = 1 << LayerResources;
        public const int LayerMaskConstructions = 1 << LayerConstructions;
        public const int LayerMaskInteriorFloors = 1 << LayerInteriorFloors;
        public const int LayerMaskProps = 1 << LayerProps;
        public const int LayerMaskColonists = 1 << LayerCharacters;
        public const int LayerMaskComponents = 1 << LayerComponents;
        public const int LayerMaskShips = 1 << LayerShips;
        public const int LayerMaskSkydome = 1 << LayerSkydome;
        public const int LayerMaskRocks = 1 << LayerTerrainRocks;
        public const int LayerMaskTextRendering = 1 << LayerTextRendering;
        public const int LayerMaskExteriorFloors = 1 << LayerExteriorFloors;

        // Render queues as defined by Unity
        public const int RenderQueueBackground = 1000;
        /// <summary>
        /// These match Unity's built-in Background, Geometry, Transparent and Overlay queue values.
        /// Higher queues draw later.
        /// </summary>
        public const int RenderQueueGeometry = 2000;
        public const int RenderQueueAlpha = 3000;
        public const int RenderQueueOverlay = 4000;

        // Tooltips
        public const string TooltipTagBuild = "(Build)";

        // Tags
        public const string TagUntagged = "Untagged";
        /// <summary>
        /// Compared against GameObject tags, so every value here must exist in the project's tag
        /// list.
        /// </summary>
        public const string TagAnchorPoint = "AnchorPoint";//@tag AnchorPoint
        public const string TagTransitionPoint = "TransitionPoint";//@tag TransitionPoint
        public const string TagDomeOpaque = "DomeOpaque";//@tag DomeOpaque
        public const string TagDomeTranslucent = "DomeTranslucent";//@tag DomeTranslucent
        public const string TagDomeStatic = "DomeStatic";//@tag DomeStatic
        public const string TagDomeStaticTranslucent = "DomeStaticTranslucent";//@tag DomeStaticTranslucent
        public const string TagDomeBase = "DomeBase";//@tag DomeBase
        public const string TagDomeFloor = "DomeFloor";//@tag DomeFloor
        public const string TagDomeProp = "DomeProp";//@tag DomeProp
        public const string TagDomeMobile = "DomeMobile";//@tag DomeMobile
        public const string TagDomePanel = "DomePanel";//@tag DomePanel

        public const string TagGauge = "Gauge";//@tag Gauge
        public const string TagTank = "Tank";//@tag Tank

        public const string TagRootObject = "RootObject";//@tag RootObject
        public const string TagCharacterBody = "CharacterBody";//@tag CharacterBody
        public const string TagCharacterExoskeleton = "CharacterExoskeleton";//@tag CharacterExoskeleton
        public const string TagCharacterTorso = "CharacterTorso";//@tag CharacterTorso
        public const string TagShipEngine = "ShipEngine";//@tag ShipEngine
        public const string TagShipEngineParticles = "ShipEngineParticles";//@tag ShipEngineParticles
        public const string TagShipColonyEngineParticles = "ShipColonyEngineParticles";//@tag ShipColonyEngineParticles
        public const string TagHeadWhite = "HeadWhite";//@tag HeadWhite
        public const string TagHeadBlack = "HeadBlack";//@tag HeadBlack
        public const string TagHeadAsian = "HeadAsian";//@tag HeadAsian
        public const string TagPlanet = "Planet";//@tag Planet
        public const string TagAtmosphere = "Atmosphere";//@tag Atmosphere
        public const string TagResourcePoint = "ResourcePoint";//@tag ResourcePoint
        public const string TagSelectionObject = "SelectionObject";//@tag SelectionObject
        public const string TagParticlePoint = "ParticlePoint";//@tag ParticlePoint
        public const string TagVideoScreen = "VideoScreen";//@tag VideoScreen
        public const string TagSignAnchor = "SignAnchor";//@tag SignAnchor
        public const string TagTree = "Tree";//@tag Tree

        // Input axes
        public const string AxisZoom = "Zoom";//@axis Zoom

        // Render distances
        public const float RenderDomesDistance = 90f;
        /// <summary>
        /// Each group of objects has its own distance in world units.
        /// </summary>
        public const float RenderResourcesDistance = 150f;
        public const float RenderCharactersDistance = 110f;
        public const float RenderExteriorCharactersDistance = 250f;
        public const float RenderComponentsDistance = 115f;
        public const float RenderPropsDistance = 200f;
        public const float RenderInteriorFloorsDistance = 210f;
        public const float RenderTerrainRocksDistance = 500f;

        // Supported resolution
        public const int ResolutionMinWidth = 640;
        /// <summary>
        /// Smallest width and height in pixels that the game accepts.
        /// </summary>
        public const int ResolutionMinHeight = 480;

        public static string locationToString(Location location)
        {
            if (location == Location.Interior)
            {
                return StringList.get("interior");
            }
            else if (location == Location.Exterior)
            {
                return StringList.get("exterior");
            }

            // Locations other than interior and exterior fall back to an English label that is not
            // localized.
            return "Unknown";
        }
    }
}
