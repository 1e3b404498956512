/*
 * Builds a random planet terrain as a chain of stages. startGeneration queues the stages on a
 * Loader, and each generate() call runs the next one. The early stages fill shared working arrays
 * of heights, texture weights and detail counts: midpoint displacement, the planet's height
 * offset, craters, slope and height texturing, details, floor height, rocks, liquid, clamping and
 * smoothing. generateAssets then cuts those arrays into a 4x4 grid of Unity Terrain patches and
 * drops the height and alpha arrays, and the last stages add backdrops and reseed Random. After
 * that, the public methods flatten ground, paint decals and clear details or rocks on whichever
 * patches a circle touches, and update() shows or hides edge patches as the camera moves.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace Planetbase
{
    // Generates a randomized terrain consisting of base layer, textures, details, backdrops and rocks.
    public class TerrainGenerator : Singleton<TerrainGenerator>
    {
        // Main constants

        private const float LiquidFloorHeight = 4f;
        /// <summary>
        /// World-space y of the liquid quad. LiquidFloorHeight above is how far generateLiquid
        /// raises the whole floor on liquid planets, so ground that was at 0 ends up 1 unit above
        /// this plane.
        /// </summary>
        private const float LiquidHeight = 3f;

        // Terrain-related constants

        private const int HeightmapSize = 1025; // In contrast to other sizes, it needs to be +1
        /// <summary>
        /// 1024 texels is 4 patches of 256. HeightmapSize is one sample larger because neighbouring
        /// patches share their border row: patch x reads 257 samples starting at x*256, so the last
        /// patch reads samples 768 to 1024.
        /// </summary>
        private const int AlphamapSize = 1024;
        private const int AlphaLayers = 4;
        /// <summary>
        /// Twice the detail resolution of a patch times four. calculateDetails reads every second
        /// height sample to fill it.
        /// </summary>
        private const int DetailSize = 512;
        private const int DetailLayers = 3;
        /// <summary>
        /// Patches per side. 4 patches of PatchSize 500 give TotalSize 2000 world units.
        /// </summary>
        private const int PatchCountX = 4;
        /// <summary>
        /// Multiplied by the quality level's LayerDistanceFactor before it is set on each patch.
        /// </summary>
        private const float DetailDistance = 250f;
        private const float BaseMapDistance = 4000f;
        private const float TotalSize = 2000f;
        /// <summary>
        /// Vertical size of every patch in world units. Heights in mHeights are normalized by it,
        /// so 0.1 means 15 units, and they may be negative until clampTerrain runs.
        /// </summary>
        private const float Height = 150f;

        // Patch-related constants

        private const int PatchHeightmapSize = 257;
        /// <summary>
        /// Per-patch resolutions. The heightmap has 257 samples so that its last row coincides with
        /// the first row of the next patch, while alphamap and detail sizes divide exactly into the
        /// full maps.
        /// </summary>
        private const int PatchAlphamapSize = 256;
        private const int PatchDetailSize = 128;
        /// <summary>
        /// World size of one patch. World x or z divided by this and truncated gives the
        /// mTerrainGrid index.
        /// </summary>
        private const float PatchSize = 500f;

        // Main backdrop constants

        private const int BackdropLayers = 3;
        /// <summary>
        /// Layer j places BackdropsPerLayer + j objects, so 7, 8 and 9 for the three layers.
        /// </summary>
        private const int BackdropsPerLayer = 7;
        /// <summary>
        /// Each axis of a backdrop's scale is drawn independently from this range before the
        /// planet's BackdropScale is applied.
        /// </summary>
        private const float BackdropMinScale = 600f;
        private const float BackdropMaxScale = 1000f;

        /// <summary>
        /// Splat layer indices into mAlphas and the splat prototype array. calculateTextures writes
        /// only the first three, so the foundations layer stays at 0 until addFoundations paints it
        /// as a decal.
        /// </summary>
        public const int TextureFlat1 = 0;
        public const int TextureFlat2 = 1;
        public const int TextureSlope = 2;
        public const int TextureFoundations = 3;

        /// <summary>
        /// Midpoint noise amplitude by recursion depth. Depths 0 to 3 add no noise, so the large
        /// shapes come only from interpolation and the distance offset. Depth 4, where squares are
        /// 65 samples wide, adds up to 0.2, and each deeper level halves it. Depths past the
        /// table's end get 0 through getFactor.
        /// </summary>
        private static readonly float[] RandomFactors = {0f, 0f, 0f, 0f, 0.2f, 0.1f, 0.05f, 0.025f};
        /// <summary>
        /// Extra noise added only where a square lies far enough from the map centre. The one
        /// non-zero entry applies at depth 3, so outlying areas get a rough 0.25 displacement on
        /// 129-sample squares.
        /// </summary>
        private static readonly float[] DistantRandomFactors = {0f, 0f, 0f, 0.25f};

        /// <summary>
        /// Marks heightmap samples that midpoint displacement has not set yet. A sample shared by
        /// two neighbouring squares is then written only by the first square that reaches it.
        /// </summary>
        private const float Invalid = float.MaxValue;

        // Member variables

        private int mSeed;
        /// <summary>
        /// Indexed [x, y], the reverse of Unity's [row, column] order. getHeights transposes it for
        /// each patch. generateAssets sets it to null.
        /// </summary>
        private float[,] mHeights;
        /// <summary>
        /// Texture weights per alphamap texel, indexed [x, y, layer]. Each texel's first three
        /// layers are meant to sum to 1.
        /// </summary>
        private float[,,] mAlphas;
        /// <summary>
        /// Detail object counts indexed [x, y, layer], 512 square.
        /// </summary>
        private int[,,] mDetails;

        /// <summary>
        /// Camera pose from the last pass that updated patch visibility. It is used to skip passes
        /// while the camera barely moves.
        /// </summary>
        private Vector3 mLastCameraPosition = Vector3.zero;
        private Vector3 mLastCameraDirection = Vector2.one;

        private GameObject mTerrains;
        private GameObject mRocks;
        /// <summary>
        /// Patch at [x, z] sits at world (500x, 0, 500z). The grid is null until generateAssets
        /// runs.
        /// </summary>
        private Terrain[,] mTerrainGrid;

        private Material mBackdropMaterial;

        /// <summary>
        /// Bounds of every rock created by generateRocks, in creation order.
        /// </summary>
        private List<Bounds> mRockBounds = new List<Bounds>();
        /// <summary>
        /// In world units: 0, or LiquidFloorHeight on planets with any liquid.
        /// </summary>
        private float mFloorHeight;
        private Loader mLoader;

        private GameObject mLiquid;
        private Texture2D mBorderTexture;
        private Material mLiquidMaterial;

        /// <summary>
        /// Textures created by tinting for challenges. This generator owns them and destroys them
        /// in destroy.
        /// </summary>
        private ObjectList<Texture2D> mExtraTextures = new ObjectList<Texture2D>();

        /// <summary>
        /// Shared by both flatten overloads. The line overload restarts it for each disc it
        /// flattens.
        /// </summary>
        private static PerformanceTimer mFlattenTimer = new PerformanceTimer("Terrain flattening", 0);
        private static PerformanceTimer mDecalTimer = new PerformanceTimer("Terrain adding decals", 0);

        // Set a seed for random generation (base level and backdrops).
        public void setSeed(int seed)
        {
            // initGeneration seeds Random with this value. It must be set before the first
            // generate() call for a reproducible terrain. deserialize also sets it.
            mSeed = seed;
        }

        // Get the game center on the terrain.
        public Vector3 getCenter()
        {
            // Returns (1000, 0, 1000), the middle of the 2000-unit map. It uses BackdropMaxScale,
            // whose value equals half of TotalSize.
            return new Vector3(BackdropMaxScale, 0f, BackdropMaxScale);
        }

        /// <summary>
        /// Releases the Unity objects the generator created: each patch's alphamap textures and
        /// TerrainData, the terrain root, the shared materials, the liquid and the challenge
        /// textures. It reads mTerrainGrid and patch (0,0) without null checks, so it expects
        /// generateAssets to have run.
        /// </summary>
        public override void destroy()
        {
            base.destroy();

            // Destroy textures, terrain data and terrains.
            for (int i = 0; i < PatchCountX; ++i)
            {
                for (int j = 0; j < PatchCountX; ++j)
                {
                    // Destroy alpha textures
                    for (int k = 0; k < mTerrainGrid[i, j].terrainData.alphamapTextures.Length; ++k)
                    {
                        GameObject.Destroy(mTerrainGrid[i, j].terrainData.alphamapTextures[k]);
                    }

                    // Destroy terrain data
                    GameObject.Destroy(mTerrainGrid[i, j].terrainData);
                }
            }

            // Prevent weird bug that makes missing parts flicker (at least) until restart
            GameObject terrainObject = GameObject.Find("Terrains");
            // Object.Destroy takes effect only at the end of the frame, so the root is deactivated
            // first to take it out of rendering at once.
            if (terrainObject != null)
            {
                terrainObject.SetActive(false);
                GameObject.Destroy(mTerrains);
            }
            // Cleared so that hasTerrain reports false from now on.
            mTerrains = null;

            // Destroy material
            GameObject.Destroy(mBackdropMaterial);
            // Destroys the single material instance created in generateAssets, which all patches
            // share through materialTemplate.
            GameObject.Destroy(getTerrainMaterial());

            // Destroy liquid
            GameObject.Destroy(mLiquid);
            GameObject.Destroy(mLiquidMaterial);
            GameObject.Destroy(mBorderTexture);
            mLiquidMaterial = null;
            mLiquid = null;
            mBorderTexture = null;

            // Destroy textures created for challenges.
            mExtraTextures.destroyAll();
        }

        // Called periodically to hide terrain patches that aren't visible.
        public void update()
        {
            // Only update when the camera has moved or turned noticeably.
            Vector3 cameraPosition = CameraManager.getInstance().getPosition();
            // A pass runs when the camera has moved more than 10 units (squared distance 100) or
            // turned by more than about 10 degrees, since cos 10° is about 0.985.
            Vector3 cameraDirection = CameraManager.getInstance().getDirection();
            if ((mLastCameraPosition - cameraPosition).sqrMagnitude > 100f || Vector3.Dot(cameraDirection, mLastCameraDirection) < 0.984f)
            {
                // Visibility is tested on the Camera component of the camera manager's object.
                Camera camera = CameraManager.getInstance().getCamera().GetComponent<Camera>();

                for (int i = 0; i < PatchCountX; ++i)
                {
                    for (int j = 0; j < PatchCountX; ++j)
                    {
                        Terrain terrain = mTerrainGrid[i, j];
                        // Only the 12 border patches of the 4x4 grid are ever toggled. The 4 inner
                        // patches stay active.
                        bool edge = i == 0 || j == 0 || i == PatchCountX - 1 || j == PatchCountX - 1;

                        if (isTerrainVisible(terrain, camera))
                        {
                            // Only edge patches are shown and hidden.
                            if (edge && !terrain.gameObject.activeSelf)
                            {
                                terrain.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            if (edge && terrain.gameObject.activeSelf)
                            {
                                terrain.gameObject.SetActive(false);
                            }
                        }
                    }
                }

                // The pose is saved only when a pass ran. Small movements therefore add up until
                // one of the thresholds is crossed.
                mLastCameraPosition = cameraPosition;
                mLastCameraDirection = cameraDirection;
            }
        }

        // Check whether a terrain patch is visible and, thus, should be updated and visible in first place.
        private bool isTerrainVisible(Terrain terrain, Camera camera)
        {
            // Check the four corners of a patch
            Vector3 position = terrain.transform.position;
            // The corner test uses only the camera's position and forward axis, not the frustum.
            Vector3 forward = camera.transform.forward;
            Vector3 cameraPosition = camera.transform.position;
            // Corner heights are fixed at 0, while the first corner keeps the patch's own y.
            // generateAssets places every patch at y 0.
            Vector3[] corners =
            {
                position,
                new Vector3(position.x, 0f, position.z + PatchSize),
                new Vector3(position.x + PatchSize, 0f, position.z),
                new Vector3(position.x + PatchSize, 0f, position.z + PatchSize)
            };

            // If the camera is over a terrain patch, it must be visible.
            // Note that for this to work properly, the size of a patch should always be larger than half of the camera's far distance.
            Vector3 positionDifference = cameraPosition - terrain.transform.position;
            // Compares only x and z, so the camera counts as over a patch at any height.
            if (positionDifference.x >= 0f && positionDifference.x <= PatchSize &&
                positionDifference.z >= 0f && positionDifference.z <= PatchSize)
            {
                return true;
            }

            // If any corner of a terrain patch is in front of the camera, it must be visible.
            for (int i = 0; i < 4; i++)
            {
                // A dot product above 0.5 means the corner lies within 60 degrees of the camera's
                // forward direction.
                Vector3 cornerForward = (corners[i] - cameraPosition).normalized;
                if (Vector3.Dot(cornerForward, forward) > 0.5f)
                {
                    return true;
                }
            }

            return false;
        }

        // Start the terrain generation.
        public void startGeneration()
        {
            // The stage order carries data dependencies. Textures and details are computed from
            // heights before generateLiquid, clampTerrain and smooth change them. generateRocks
            // needs mFloorHeight from calculateFloorHeight. generateAssets needs mRocks and the
            // height and alpha arrays. generateBackdrops needs the mTerrains root that
            // generateAssets creates.
            mLoader = new Loader();
            mLoader.addStage(new Loader.Stage(initGeneration));
            mLoader.addStage(new Loader.Stage(mainGeneration));
            mLoader.addStage(new Loader.Stage(modifyHeights));
            mLoader.addStage(new Loader.Stage(generateCraters));
            mLoader.addStage(new Loader.Stage(calculateTextures));
            mLoader.addStage(new Loader.Stage(calculateDetails));
            mLoader.addStage(new Loader.Stage(calculateFloorHeight));
            mLoader.addStage(new Loader.Stage(generateRocks));
            mLoader.addStage(new Loader.Stage(generateLiquid));
            mLoader.addStage(new Loader.Stage(clampTerrain));
            mLoader.addStage(new Loader.Stage(smooth));
            mLoader.addStage(new Loader.Stage(generateAssets));
            mLoader.addStage(new Loader.Stage(generateBackdrops));
            mLoader.addStage(new Loader.Stage(generationEnd));
        }

        // Execute next stage of terrain generation and return whether the process is complete.
        public bool generate()
        {
            // Runs exactly one queued stage per call and passes on the Loader's result.
            return mLoader.runStage();
        }

        public bool generationEnd()
        {
            // Reseeds Random from the current millisecond, 0 to 999. Random draws after generation
            // therefore stop following the terrain seed.
            Random.seed = DateTime.Now.Millisecond;

            return true;
        }

        // Generate backdrops (distant terrain structures visible through shield).
        public bool generateBackdrops()
        {
            // Each backdrop prefab is picked at random from the current planet's list.
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            GameObject[] backdrops = PlanetManager.getCurrentPlanet().getBackdrops();
            GameObject mainObject = new GameObject();
            mainObject.transform.parent = mTerrains.transform;
            mainObject.name = "Backdrops";
            Vector3 center = getCenter();

            if (mainObject != null)
            {
                // Backdrops are composed of a series of random objects distributed in a circle around the center with an offset up to 45 degrees.
                for (int j = 0; j < BackdropLayers; ++j)
                {
                    // t is j/2, so layers 0, 1 and 2 sit at the close distance, halfway between,
                    // and the far distance.
                    float distance = Mathf.Lerp(definition.BackdropCloseDistance, definition.BackdropFarDistance, j * (1f / (BackdropLayers - 1)));
                    float layerSkew = Random.Range(0f, 2f * Mathf.PI);
                    int count = BackdropsPerLayer + j;
                    for (int i = 0; i < count; ++i)
                    {
                        // The step is 2π/(count-1). For count 7 that is 60 degrees, so i=6 lands
                        // on the same direction as i=0 before each object's random 0 to 45 degree
                        // offset.
                        float angle = layerSkew + 2f * Mathf.PI * i * (1f / (count - 1)) + Random.Range(0f, 0.25f * Mathf.PI);
                        float x = distance * Mathf.Cos(angle);
                        float z = distance * Mathf.Sin(angle);
                        GameObject backdrop = UnityEngine.Object.Instantiate(backdrops[Random.Range(0, backdrops.Length)]);
                        backdrop.transform.parent = mainObject.transform;
                        backdrop.transform.position = center + new Vector3(x, 0f, z);
                        // The three axes are drawn separately, so backdrops are stretched
                        // unevenly, and the planet's BackdropScale then multiplies each axis.
                        backdrop.transform.localScale = new Vector3(
                            Random.Range(BackdropMinScale, BackdropMaxScale),
                            Random.Range(BackdropMinScale, BackdropMaxScale),
                            Random.Range(BackdropMinScale, BackdropMaxScale));
                        backdrop.transform.localScale = Vector3.Scale(definition.BackdropScale, backdrop.transform.localScale);
                        // Points each backdrop toward the map centre, then turns it by up to 10
                        // degrees either way.
                        backdrop.transform.forward = -new Vector3(x, 0f, z).normalized;
                        backdrop.transform.rotation *= Quaternion.Euler(0f, Random.Range(-10f, 10f), 0f);
                        backdrop.name = "Backdrop" + j + "_" + i;

                        // All backdrops share one material; the first layer is smaller to hide the pop when the backdrop becomes visible
                        Renderer renderer = backdrop.GetComponent<Renderer>();
                        // The material is copied once, from the first backdrop created, and that
                        // copy is assigned to every backdrop. All of them render with that one
                        // instance, which destroy releases.
                        if (mBackdropMaterial == null)
                        {
                            mBackdropMaterial = UnityEngine.Object.Instantiate(renderer.sharedMaterial);
                        }
                        renderer.sharedMaterial = mBackdropMaterial;
                        if (j == 0)
                        {
                            // Applied after the planet scaling, so layer 0 objects end up at 450
                            // to 750 times BackdropScale on each axis.
                            backdrop.transform.localScale *= 0.75f;
                        }
                    }
                }
            }

            return true;
        }

        // Prepares assets used by the terrain.
        public bool generateAssets()
        {
            // Builds the Unity side of the terrain from the working arrays and then drops the
            // height and alpha arrays. It must run once, after the array stages and generateRocks.
            int patchCount = PatchCountX;

            mTerrains = new GameObject();
            mTerrains.name = "Terrains";

            // Keep rocks, which are children, grouped with terrain
            mRocks.transform.parent = mTerrains.transform;

            // Create terrain patches
            mTerrainGrid = new Terrain[patchCount, patchCount];

            // Must run before the alpha array is sliced into patches below.
            fuseAlphas();

            // Generate terrain textures 
            Planet planet = PlanetManager.getCurrentPlanet();
            SplatPrototype[] splats = new SplatPrototype[AlphaLayers];
            for (int k = 0; k < AlphaLayers; ++k)
            {
                splats[k] = new SplatPrototype();
                splats[k].texture = planet.loadTexture((Planet.TerrainTexture)k);
                splats[k].normalMap = planet.loadNormalMap((Planet.TerrainTexture)k);
                float tileSize = Singleton<EnvironmentManager>.getInstance().getTerrainTileSize();
                splats[k].tileSize = new Vector2(tileSize, tileSize);

                // If both a tint and an HSL change apply to a layer, the HSL change works on the
                // tinted copy. Both copies are kept in mExtraTextures so destroy can release them.
                Challenge challenge = Singleton<ChallengeManager>.getInstance().getCurrentChallenge();
                if (challenge != null)
                {
                    // Tint texture if needed.
                    Color tintColour = Color.white;
                    if (challenge.hasTintTexture(k, ref tintColour))
                    {
                        Texture2D tintedTexture = Util.tint(splats[k].texture, tintColour);
                        mExtraTextures.add(tintedTexture);
                        splats[k].texture = tintedTexture;
                    }

                    // Tint HSL texture if needed.
                    Vector3 hslTransform = Vector3.zero;
                    if (challenge.hasHslTransformTexture(k, ref hslTransform))
                    {
                        Texture2D tintedTexture = Util.modifyHsl(splats[k].texture, hslTransform);
                        mExtraTextures.add(tintedTexture);
                        splats[k].texture = tintedTexture;
                    }
                }
            }

            // Generate details
            GameObject[] planetDetails = PlanetManager.getCurrentPlanet().getDefinition().DetailMeshes;
            DetailPrototype[] details = new DetailPrototype[DetailLayers];
            // The loop is bounded by both the layer count and the planet's mesh count.
            for (int k = 0; k < DetailLayers && k < planetDetails.Length; ++k)
            {
                // Update the colour to display when it is close with the colour of the texture.
                Color materialColour = planetDetails[k].getFirstMaterial().color;
                DetailPrototype detailPrototype = new DetailPrototype();
                detailPrototype.prototype = planetDetails[k];
                detailPrototype.renderMode = DetailRenderMode.VertexLit;
                detailPrototype.usePrototypeMesh = true;
                // Dry and healthy colours are the same, so the noise spread does not vary the
                // colour.
                detailPrototype.dryColor = materialColour;
                detailPrototype.healthyColor = materialColour;
                detailPrototype.noiseSpread = 1f;
                details[k] = detailPrototype;
                // DetailPrototype is a reference type, so size limits set after the array store
                // still reach the stored entry.
                detailPrototype.minWidth = 1f;
                detailPrototype.maxWidth = 2.5f;
                detailPrototype.minHeight = 1f;
                detailPrototype.maxHeight = 2.5f;
            }

            ExtraQualityLevelSettings qualitySettings = ExtraQualitySettings.getQualityLevelSettings();
            // One material instance is shared by all 16 patches. getTerrainMaterial and destroy
            // both rely on this.
            Material material = UnityEngine.Object.Instantiate(ResourceList.getInstance().Materials.Terrain);
            for (int x = 0; x < patchCount; ++x)
            {
                for (int y = 0; y < patchCount; ++y)
                {
                    TerrainData terrainData = new TerrainData();
                    terrainData.heightmapResolution = PatchHeightmapSize;
                    terrainData.alphamapResolution = PatchAlphamapSize;
                    terrainData.baseMapResolution = PatchAlphamapSize;
                    // 128 detail cells per patch, with 8 cells per render patch.
                    terrainData.SetDetailResolution(PatchDetailSize, 8);
                    terrainData.splatPrototypes = splats;
                    terrainData.detailPrototypes = details;
                    terrainData.size = new Vector3(PatchSize, Height, PatchSize);
                    // The stride is 256 but the width is 257, so each patch starts on the last
                    // height column of its neighbour and the edges match. Patch 1 reads samples
                    // 256 to 512.
                    terrainData.SetHeights(0, 0, getHeights(x * PatchAlphamapSize, y * PatchAlphamapSize, PatchHeightmapSize));
                    terrainData.SetAlphamaps(0, 0, getAlphas(x * PatchAlphamapSize, y * PatchAlphamapSize, PatchAlphamapSize, AlphaLayers));
                    for (int i = 0; i < DetailLayers; ++i)
                    {
                        // Detail layers are sliced with a stride of 128 and no overlap.
                        terrainData.SetDetailLayer(0, 0, i, getDetails(x * PatchDetailSize, y * PatchDetailSize, PatchDetailSize, i));
                    }
                    terrainData.name = "Terrain Data (" + x + "," + y + ")";
                    GameObject terrainObject = Terrain.CreateTerrainGameObject(terrainData);
                    // LayerTerrain and LayerTerrainRocks for rocks are fixed layer indices that other
                    // code depends on.
                    terrainObject.layer = Constants.LayerTerrain;
                    terrainObject.transform.parent = mTerrains.transform;
                    terrainObject.isStatic = false;
                    Terrain terrainComponent = terrainObject.GetComponent<Terrain>();
                    terrainComponent.transform.position = new Vector3(PatchSize * x, 0f, PatchSize * y);
                    terrainComponent.name = "Terrain (" + x + ", " + y + ")";
                    terrainComponent.castShadows = false;
                    terrainComponent.basemapDistance = BaseMapDistance;
                    terrainComponent.detailObjectDistance = DetailDistance * qualitySettings.LayerDistanceFactor;
                    terrainComponent.detailObjectDensity = 0.75f;
                    terrainComponent.heightmapPixelError = 2f;
                    terrainComponent.materialType = Terrain.MaterialType.Custom;
                    terrainComponent.materialTemplate = material;
                    // This quality value is the last one assigned to heightmapPixelError.
                    terrainComponent.heightmapPixelError = qualitySettings.TerrainPixelError;
                    mTerrainGrid[x, y] = terrainComponent;
                }
            }

            // Set neighbours for LOD and skirts
            for (int x = 0; x < patchCount; ++x)
            {
                for (int y = 0; y < patchCount; ++y)
                {
                    // Unity's SetNeighbors takes left, top, right, bottom, where top is the +z
                    // neighbour. The y+1 patch, named bottom here, is therefore passed as top, and
                    // the y-1 patch as bottom.
                    Terrain left = x > 0 ? mTerrainGrid[x - 1, y] : null;
                    Terrain right = x < patchCount - 1 ? mTerrainGrid[x + 1, y] : null;
                    Terrain top = y > 0 ? mTerrainGrid[x, y - 1] : null;
                    Terrain bottom = y < patchCount - 1 ? mTerrainGrid[x, y + 1] : null;
                    mTerrainGrid[x, y].SetNeighbors(left, bottom, right, top);
                }
            }

            // Release temporal data
            mHeights = null;
            mAlphas = null;

            return true;
        }

        // Fuse the alphas of the contiguous borders between terrain patches so that we can avoid a 1 texel wide seam.
        private void fuseAlphas()
        {
            // At each inner patch boundary row, 256, 512 and 768, the boundary row's weights are
            // copied into the rows on either side. At 256, rows 255 and 257 both take row 256's
            // values, so the last texel of one patch matches the first texel of the next. The
            // second pass does the same for columns.
            for (int y = PatchAlphamapSize; y < AlphamapSize; y += PatchAlphamapSize)
            {
                for (int x = 0; x < AlphamapSize; ++x)
                {
                    for (int i = 0; i < AlphaLayers; ++i)
                    {
                        float alpha = mAlphas[x, y, i];
                        mAlphas[x, y - 1, i] = alpha;
                        mAlphas[x, y + 1, i] = alpha;
                    }
                }
            }

            for (int x = PatchAlphamapSize; x < AlphamapSize; x += PatchAlphamapSize)
            {
                for (int y = 0; y < AlphamapSize; ++y)
                {
                    for (int i = 0; i < AlphaLayers; ++i)
                    {
                        float alpha = mAlphas[x, y, i];
                        mAlphas[x - 1, y, i] = alpha;
                        mAlphas[x + 1, y, i] = alpha;
                    }
                }
            }
        }

        // Get height values for a given terrain patch.
        private float[,] getHeights(int x, int y, int size)
        {
            // Unity heightmaps are indexed [z, x], so values[j, i] takes mHeights[x + i, y + j].
            float[,] values = new float[size, size];

            for (int j = 0; j < size; ++j)
            {
                for (int i = 0; i < size; ++i)
                {
                    values[j, i] = mHeights[x + i, y + j];
                }
            }

            return values;
        }

        // Get alpha values for a given terrain patch.
        private float[,,] getAlphas(int x, int y, int size, int layers)
        {
            float[,,] values = new float[size, size, layers];

            for (int j = 0; j < size; ++j)
            {
                for (int i = 0; i < size; ++i)
                {
                    for (int k = 0; k < layers; ++k)
                    {
                        values[j, i, k] = mAlphas[x + i, y + j, k];
                    }
                }
            }

            return values;
        }

        // Get detail values for a given terrain patch.
        private int[,] getDetails(int x, int y, int size, int layer)
        {
            int[,] values = new int[size, size];

            for (int j = 0; j < size; ++j)
            {
                for (int i = 0; i < size; ++i)
                {
                    values[j, i] = mDetails[x + i, y + j, layer];
                }
            }

            return values;
        }

        // Initialize terrain generation.
        private bool initGeneration()
        {
            // Initialize heightmap
            Random.seed = mSeed;
            mHeights = new float[HeightmapSize, HeightmapSize];

            for (int x = 0; x < HeightmapSize; ++x)
            {
                for (int y = 0; y < HeightmapSize; ++y)
                {
                    // Every sample starts as Invalid so iterateGeneration can tell which ones it
                    // has already set.
                    mHeights[x, y] = Invalid;
                }
            }

            // The four map corners are fixed at 0. Index 1024 is the last sample because
            // HeightmapSize is 1025.
            mHeights[0, 0] = 0f;
            mHeights[0, AlphamapSize] = 0f;
            mHeights[AlphamapSize, 0] = 0f;
            mHeights[AlphamapSize, AlphamapSize] = 0f;

            return true;
        }

        // Clamp values between 0 and 1 to prevent overflows.
        private bool clampTerrain()
        {
            for (int x = 0; x < HeightmapSize; ++x)
            {
                for (int y = 0; y < HeightmapSize; ++y)
                {
                    // Negative heights become 0. Pits left after generateLiquid become flat ground
                    // at this point, though textures, details and rocks were already placed from
                    // the unclamped heights.
                    mHeights[x, y] = Mathf.Clamp01(mHeights[x, y]);
                }
            }

            return true;
        }

        // Smooth terrain via a horizontal and a vertical pass.
        private bool smooth()
        {
            // Works on a copy, but each row pass reads the already updated left neighbour, so a
            // spike spreads forward. For a row 0, 0, 1, 0, 0, the new values at x=1, 2 and 3 are
            // 0.5, 0.25 and 0.125. Border samples stay unchanged.
            float[,] newHeights = (float[,])mHeights.Clone();
            int size = HeightmapSize;
            for (int y = 0; y < size; ++y)
            {
                for (int x = 1; x < size - 1; ++x)
                {
                    newHeights[x, y] = newHeights[x - 1, y] * 0.5f + newHeights[x + 1, y] * 0.5f;
                }
            }

            for (int x = 0; x < size; ++x)
            {
                for (int y = 1; y < size - 1; ++y)
                {
                    newHeights[x, y] = newHeights[x, y - 1] * 0.5f + newHeights[x, y + 1] * 0.5f;
                }
            }
            mHeights = newHeights;

            return true;
        }

        // Update the terrain navigation based on the geometry already defined
        public void updateNavigation()
        {
            // Adds an exterior navigation blocker for each child of the rocks root, with radius
            // equal to the bounds' x extent. It needs mRocks from generateRocks.
            int count = mRocks.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                GameObject gameObject = mRocks.transform.GetChild(i).gameObject;
                Bounds bounds = getRockBounds(gameObject);
                NavigationGraph.getExterior().addBlocker(bounds.center, bounds.extents.x);
            }
        }

        // Main terrain generation algorithm.
        private bool mainGeneration()
        {
            // Random midpoint displacement
            iterateGeneration(0, 0, HeightmapSize, 0);

            return true;
        }

        /// <summary>
        /// Fills a square whose corners are set: it sets the four edge midpoints and the centre if
        /// they are still Invalid, then recurses into four quadrants of halfSize+1 samples that
        /// share their middle rows. Starting at 1025, sizes run 513, 257, ..., 5, 3, and a size 3
        /// square fills its last samples at depth 9, whose children of size 2 stop. Recursion is
        /// depth-first, so the order of the four calls decides which square sets each shared sample
        /// and which Random draws it receives.
        /// </summary>
        private void iterateGeneration(int x, int y, int size, int depth)
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();

            // Midpoint displacement with recursion.
            if (size > 2)
            {
                if (size % 2 != 1)
                {
                    Debug.LogWarning("Size should be an odd number but it is:" + size);
                }

                // The base amplitude comes from RandomFactors by depth. Depths 8 and 9 get 0.
                float noiseAmplitude = getFactor(depth, RandomFactors);

                // Apply distance affecting random as well as global features
                int mapSize = HeightmapSize;
                float mapCenter = mapSize * 0.5f;
                float halfSize = size * 0.5f;
                // The distance in samples from the square's centre to the map centre gives
                // distancePercent = clamp(d/512.5 - 0.5). It is 0 within about 256 samples of the
                // centre. For example, a square centred at (100, 512.5) gives 412.5/512.5 - 0.5 =
                // 0.305, which is above 0.25, so distant noise is added.
                float distance = (new Vector3(x + halfSize, 0f, y + halfSize) - new Vector3(mapCenter, 0f, mapCenter)).magnitude;
                float distancePercent = Mathf.Clamp01(distance / mapCenter - 0.5f);
                float heightOffset = 0f;
                if (depth >= 3 && depth <= 4)
                {
                    // Only at depths 3 and 4 is every new midpoint raised by distancePercent times
                    // the planet's DistantHeightOffset, which lifts the map's outskirts.
                    heightOffset = Mathf.Clamp01(distancePercent) * definition.DistantHeightOffset;
                }
                if (distancePercent > 0.25f)
                {
                    noiseAmplitude += getFactor(depth, DistantRandomFactors);
                }

                int rightX = x + size - 1;
                int bottomY = y + size - 1;
                float topLeft = mHeights[x, y];
                float bottomLeft = mHeights[x, bottomY];
                float topRight = mHeights[rightX, y];
                float bottomRight = mHeights[rightX, bottomY];
                int halfSizeInt = size / 2;
                int halfSizePlusOne = halfSizeInt + 1;
                // Edge midpoints average the two corners of their edge. Samples already set by a
                // neighbouring square are kept, so shared edges agree.
                if (mHeights[x, y + halfSizeInt] == Invalid)
                {
                    mHeights[x, y + halfSizeInt] = (topLeft + bottomLeft) * 0.5f + Random.Range(-noiseAmplitude, noiseAmplitude) + heightOffset;
                }
                if (mHeights[rightX, y + halfSizeInt] == Invalid)
                {
                    mHeights[rightX, y + halfSizeInt] = (topRight + bottomRight) * 0.5f + Random.Range(-noiseAmplitude, noiseAmplitude) + heightOffset;
                }
                if (mHeights[x + halfSizeInt, y] == Invalid)
                {
                    mHeights[x + halfSizeInt, y] = (topLeft + topRight) * 0.5f + Random.Range(-noiseAmplitude, noiseAmplitude) + heightOffset;
                }
                if (mHeights[x + halfSizeInt, bottomY] == Invalid)
                {
                    mHeights[x + halfSizeInt, bottomY] = (bottomLeft + bottomRight) * 0.5f + Random.Range(-noiseAmplitude, noiseAmplitude) + heightOffset;
                }
                if (mHeights[x + halfSizeInt, y + halfSizeInt] == Invalid)
                {
                    // The centre averages the four corners, with no separate diamond step using
                    // the edge midpoints.
                    mHeights[x + halfSizeInt, y + halfSizeInt] = (topLeft + topRight + bottomLeft + bottomRight) * 0.25f + Random.Range(-noiseAmplitude, noiseAmplitude) + heightOffset;
                }

                iterateGeneration(x, y, halfSizePlusOne, depth + 1);
                iterateGeneration(x, y + halfSizeInt, halfSizePlusOne, depth + 1);
                iterateGeneration(x + halfSizeInt, y, halfSizePlusOne, depth + 1);
                iterateGeneration(x + halfSizeInt, y + halfSizeInt, halfSizePlusOne, depth + 1);
            }
        }

        // Adds a terrain foundations at the given position.
        public void addFoundations(Vector3 position, float radius, float flattenRadius, float height)
        {
            // Flattening uses its own radius, while details, rocks and the foundations texture use
            // radius.
            flatten(position, flattenRadius, height);
            clearDetails(position, radius);
            clearRocks(position, radius);
            addDecalTexture(position, radius, TextureFoundations);
        }

        // Clear detail objects and rocks from the given terrain position 
        public void clearArea(Vector3 position, float radius)
        {
            clearDetails(position, radius);
            clearRocks(position, radius);
        }

        // Flatten a terrain location.
        public void flatten(Vector3 position, float radius, float height)
        {
            mFlattenTimer.start();

            // Truncating division picks patches. For x 490 and radius 20, start 470/500 is 0 and
            // end 510/500 is 1, so two columns are affected. At most a 2x2 block is touched, so
            // the disc must fit in one patch span, and x + radius must stay below 2000 or the
            // index reaches 4.
            int limitStartX = (int)((position.x - radius) / PatchSize);
            int limitStartZ = (int)((position.z - radius) / PatchSize);
            int limitEndX = (int)((position.x + radius) / PatchSize);
            int limitEndZ = (int)((position.z + radius) / PatchSize);
            Terrain terrain = mTerrainGrid[limitStartX, limitStartZ];
            flattenSurface(terrain, position, radius, height);

            if (limitStartX != limitEndX)
            {
                Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitStartZ];
                flattenSurface(neighbourTerrain, position, radius, height);
            }

            if (limitStartZ != limitEndZ)
            {
                Terrain neighbourTerrain = mTerrainGrid[limitStartX, limitEndZ];
                flattenSurface(neighbourTerrain, position, radius, height);
            }

            if (limitStartX != limitEndX && limitStartZ != limitEndZ)
            {
                Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitEndZ];
                flattenSurface(neighbourTerrain, position, radius, height);
            }

            // Snap exterior navigation nodes to flat terrain, so that agents don't stop at the edge.
            NavigationGraph.getExterior().snapNodesToFloor(position, radius);

            mFlattenTimer.check("Terrain flattening surface at pos: " + position + ", radius: " + radius, 4);
        }

        // Flatten a terrain line.
        public void flatten(Vector3 position, Vector3 endPosition, float radius, float height)
        {
            mFlattenTimer.start();

            // Discs are spaced at 0.75 radius, so neighbours overlap. For a distance of 10 and
            // radius 4 they sit at 0, 3, 6 and 9. A zero-length line flattens nothing.
            float distance = (endPosition - position).magnitude;
            Vector3 directionNorm = (endPosition - position).normalized;
            float overlap = radius * 0.75f;

            for (float currentDistance = 0f; currentDistance < distance; currentDistance += overlap)
            {
                flatten(position + directionNorm * currentDistance, radius, height);
            }

            mFlattenTimer.check("Terrain flattening line, radius: " + radius, 4);
        }

        // Add decal texture to a terrain location.
        public void addDecalTexture(Vector3 position, float radius, int texture)
        {
            mDecalTimer.start();

            // Without the grid, before generateAssets or after destroy, nothing is painted.
            if (mTerrainGrid != null)
            {
                int limitStartX = (int)((position.x - radius) / PatchSize);
                int limitStartZ = (int)((position.z - radius) / PatchSize);
                int limitEndX = (int)((position.x + radius) / PatchSize);
                int limitEndZ = (int)((position.z + radius) / PatchSize);
                Terrain terrain = mTerrainGrid[limitStartX, limitStartZ];
                addTexture(terrain, position, radius, texture);

                if (limitStartX != limitEndX)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitStartZ];
                    addTexture(neighbourTerrain, position, radius, texture);
                }

                if (limitStartZ != limitEndZ)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitStartX, limitEndZ];
                    addTexture(neighbourTerrain, position, radius, texture);
                }

                if (limitStartX != limitEndX && limitStartZ != limitEndZ)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitEndZ];
                    addTexture(neighbourTerrain, position, radius, texture);
                }
            }

            mDecalTimer.check("Adding terrain decals", 3);
        }

        // Remove rocks at the given position.
        private void clearRocks(Vector3 position, float radius)
        {
            int count = mRocks.transform.childCount;
            for (int child = 0; child < count; child++)
            {
                GameObject rockObject = mRocks.transform.GetChild(child).gameObject;
                Bounds bounds = getRockBounds(rockObject);
                // Each rock's radius is padded by 2 units, and sqrRadius expands (radius +
                // rockRadius)². For radius 10 and rockRadius 5 that is 225, so rocks whose centres
                // lie within 15 units are hit.
                float rockRadius = bounds.extents.x + 2f;
                float sqrRadius = radius * radius + rockRadius * rockRadius + 2f * rockRadius * radius;

                if (rockObject.activeSelf &&
                    (rockObject.transform.position - position).sqrMagnitude < sqrRadius)
                {
                    // Rocks are only deactivated, never destroyed, and inactive rocks are skipped
                    // on later calls, so their blocker is removed once.
                    rockObject.SetActive(false);

                    NavigationGraph.getExterior().removeBlocker(bounds.center, bounds.extents.x);
                }
            }
        }

        // --------------------------------------------------------------------------

        public Bounds getRockBounds(GameObject gameObject)
        {
            Vector3 center = gameObject.transform.position;
            // The mesh extents are scaled by localScale but not rotated.
            Vector3 extents = Vector3.Scale(gameObject.GetComponent<MeshFilter>().sharedMesh.bounds.extents, gameObject.transform.localScale);

            // Adapt rotated bounds to a bounding sphere because of weird behaviour of frustum culling
            Bounds bounds = new Bounds();
            // The horizontal extent becomes max(x, z)·√2, so it covers the box's corners at any
            // yaw. Extents (2, 1, 3) become x = z = 4.24, and y is kept.
            extents.x = Mathf.Max(extents.x, extents.z) * Mathf.Sqrt(2f);
            extents.z = extents.x;
            bounds.center = center;
            bounds.extents = extents;

            return bounds;
        }

        // --------------------------------------------------------------------------

        // Clear detail objects at the given position
        private void clearDetails(Vector3 position, float radius)
        {
            // Shares the decal timer and uses the same patch selection as addDecalTexture.
            mDecalTimer.start();
            if (mTerrainGrid != null)
            {
                int limitStartX = (int)((position.x - radius) / PatchSize);
                int limitStartZ = (int)((position.z - radius) / PatchSize);
                int limitEndX = (int)((position.x + radius) / PatchSize);
                int limitEndZ = (int)((position.z + radius) / PatchSize);
                Terrain terrain = mTerrainGrid[limitStartX, limitStartZ];
                clearDetails(terrain, position, radius);

                if (limitStartX != limitEndX)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitStartZ];
                    clearDetails(neighbourTerrain, position, radius);
                }

                if (limitStartZ != limitEndZ)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitStartX, limitEndZ];
                    clearDetails(neighbourTerrain, position, radius);
                }

                if (limitStartX != limitEndX && limitStartZ != limitEndZ)
                {
                    Terrain neighbourTerrain = mTerrainGrid[limitEndX, limitEndZ];
                    clearDetails(neighbourTerrain, position, radius);
                }
            }

            mDecalTimer.check("Clear details", 3);
        }

        // Flatten a terrain patch at a given location by setting the terrain heights.
        private void flattenSurface(Terrain terrain, Vector3 position, float radius, float height)
        {
            // normalizedHeight converts world height into the 0 to 1 range that TerrainData
            // heights use.
            float normalizedHeight = height / Height;
            TerrainData data = terrain.terrainData;
            position -= terrain.transform.position;
            // displacement is twice the radius in heightmap samples, so the window spans 4 radii
            // and the distance test keeps only the disc. Local x 100 and radius 10 give
            // displacement 10.28, size 21, start 41 and samples 41 to 61. factor 2000/1024 turns
            // those samples back into about 80 to 119 world units.
            float displacement = PatchHeightmapSize * 2f * radius / PatchSize;
            int size = Mathf.RoundToInt(displacement * 2f);
            int x = Mathf.RoundToInt(PatchHeightmapSize * position.x / PatchSize - displacement);
            int y = Mathf.RoundToInt(PatchHeightmapSize * position.z / PatchSize - displacement);
            float factor = TotalSize / AlphamapSize;
            int sizeX = Mathf.Clamp(x + size, 0, PatchHeightmapSize);
            int sizeY = Mathf.Clamp(y + size, 0, PatchHeightmapSize);
            // The start is clamped to 0 to 256 and the end to 257. A window wholly outside this
            // patch leaves subSizeX or subSizeY at 0 or below, and nothing is read.
            x = Mathf.Clamp(x, 0, PatchAlphamapSize);
            y = Mathf.Clamp(y, 0, PatchAlphamapSize);
            int subSizeX = sizeX - x;
            int subSizeY = sizeY - y;

            bool somethingChanged = false;

            if (subSizeX > 0 && subSizeY > 0)
            {
                // GetHeights returns [z, x], which is why the loop indexes heights[j, i].
                float[,] heights = data.GetHeights(x, y, subSizeX, subSizeY);
                Vector3 relativePosition = new Vector3(position.x, 0f, position.z);
                Vector3 cell = Vector3.zero;
                float inverseRadius = 1f / radius;

                for (int j = 0; j < subSizeY; ++j)
                {
                    for (int i = 0; i < subSizeX; ++i)
                    {
                        cell.x = (i + x) * factor;
                        cell.z = (j + y) * factor;
                        float amount = (cell - relativePosition).magnitude * inverseRadius;
                        if (amount < 1 && Mathf.Abs(heights[j, i] - height) > 0.0001f)
                        {
                            heights[j, i] = normalizedHeight;
                            somethingChanged = true;
                        }
                    }
                }

                // Writes back only when some sample changed, which skips the TerrainData update
                // otherwise.
                if (somethingChanged)
                {
                    data.SetHeights(x, y, heights);
                }
            }
        }

        // Remove detail objects at a given location.
        private void clearDetails(Terrain terrain, Vector3 position, float radius)
        {
            TerrainData data = terrain.terrainData;
            position -= terrain.transform.position;

            // Detail cells are 128 per 500 units. displacement 256·r/500 is twice the radius in
            // cells, and factor 500/127 (about 3.94 units) maps cells back to local distance.
            float displacement = 256f * radius / PatchSize;
            int size = Mathf.RoundToInt(displacement * 2f);
            int x = Mathf.RoundToInt(PatchDetailSize * position.x / PatchSize - displacement);
            int y = Mathf.RoundToInt(PatchDetailSize * position.z / PatchSize - displacement);
            float factor = PatchSize / (PatchDetailSize - 1);
            int sizeX = Mathf.Clamp(x + size, 0, PatchDetailSize);
            int sizeY = Mathf.Clamp(y + size, 0, PatchDetailSize);
            x = Mathf.Clamp(x, 0, PatchDetailSize - 1);
            y = Mathf.Clamp(y, 0, PatchDetailSize - 1);
            int subSizeX = sizeX - x;
            int subSizeY = sizeY - y;

            if (subSizeX > 0 && subSizeY > 0)
            {
                for (int layer = 0; layer < DetailLayers; ++layer)
                {
                    int[,] details = data.GetDetailLayer(x, y, subSizeX, subSizeY, layer);
                    Vector3 relativePosition = new Vector3(position.x, 0f, position.z);
                    Vector3 cell = Vector3.zero;
                    float inverseRadius = 1f / radius;

                    for (int j = 0; j < subSizeY; ++j)
                    {
                        for (int i = 0; i < subSizeX; ++i)
                        {
                            cell.x = (i + x) * factor;
                            cell.z = (j + y) * factor;
                            float amount = (cell - relativePosition).magnitude * inverseRadius;
                            if (amount < 1)
                            {
                                // Every detail layer is zeroed inside the radius, and each layer
                                // is written back even if nothing changed.
                                details[j, i] = 0;
                            }
                        }
                    }

                    data.SetDetailLayer(x, y, layer, details);
                }
            }
        }

        // Add texture decal at a given terrain location.
        private void addTexture(Terrain terrain, Vector3 position, float radius, int textureIndex)
        {
            TerrainData data = terrain.terrainData;
            position -= terrain.transform.position;
            // displacement is exactly the radius in alpha texels (256 per 500 units), and factor
            // 500/255 maps texels back to local units.
            float displacement = PatchAlphamapSize * radius / PatchSize;
            int size = Mathf.RoundToInt(displacement * 2f);
            int x = Mathf.RoundToInt(PatchAlphamapSize * position.x / PatchSize - displacement);
            int y = Mathf.RoundToInt(PatchAlphamapSize * position.z / PatchSize - displacement);
            float factor = data.size.x / (PatchAlphamapSize - 1);
            int sizeX = Mathf.Clamp(x + size, 0, PatchAlphamapSize);
            int sizeY = Mathf.Clamp(y + size, 0, PatchAlphamapSize);
            x = Mathf.Clamp(x, 0, PatchAlphamapSize - 1);
            y = Mathf.Clamp(y, 0, PatchAlphamapSize - 1);
            int subSizeX = sizeX - x;
            int subSizeY = sizeY - y;

            if (subSizeX > 0 && subSizeY > 0)
            {
                float[,,] splats = data.GetAlphamaps(x, y, subSizeX, subSizeY);
                Vector3 relativePosition = new Vector3(position.x, 0f, position.z);
                Vector3 cell = Vector3.zero;
                float inverseRadius = 1f / radius;

                for (int j = 0; j < subSizeY; ++j)
                {
                    for (int i = 0; i < subSizeX; ++i)
                    {
                        cell.x = (i + x) * factor;
                        cell.z = (j + y) * factor;
                        float amount = (cell - relativePosition).magnitude * inverseRadius;

                        // Constant area with a bandwidth ring of linear fall
                        amount = Mathf.Max(amount - 0.5f, 0f) * 2f;

                        // Ensure maximum area 
                        float weight = Mathf.Clamp01(1f - amount);
                        increaseCellTexture(splats, j, i, weight, textureIndex);
                    }
                }

                data.SetAlphamaps(x, y, splats);
            }
        }

        // Raise the value of a texture in a cell of the terrain texture compounded alphas if it is lower than the desired value.
        private void increaseCellTexture(float[,,] alphas, int i, int j, float newValue, int textureIndex)
        {
            // Only raises a layer, never lowers it. Layers 0 to 2 are scaled by 1 - (new - old),
            // and then the target layer is set. Weights (0.6, 0.4, 0, 0) raised on layer 3 to 0.5
            // become (0.3, 0.2, 0, 0.5).
            float oldValue = alphas[i, j, textureIndex];
            float valueIncrease = newValue;
            if (valueIncrease > oldValue)
            {
                // Restore sum of 1: keep the value of one texture and adjust the rest
                float totalFactor = 1f - (valueIncrease - oldValue);
                alphas[i, j, 0] *= totalFactor;
                alphas[i, j, 1] *= totalFactor;
                alphas[i, j, 2] *= totalFactor;
                alphas[i, j, textureIndex] = valueIncrease;
            }
        }

        // Apply the planet's height offset and multiplier.
        private bool modifyHeights()
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            // Skipped when offset and multiplier leave heights unchanged. Otherwise h becomes (h +
            // offset)·multiplier, so 0.1 with offset 0.02 and multiplier 2 gives 0.24.
            if (definition.TerrainHeightOffset != 0f || definition.TerrainHeightMultiplier != 1f)
            {
                for (int x = 0; x < HeightmapSize; ++x)
                {
                    for (int y = 0; y < HeightmapSize; ++y)
                    {
                        mHeights[x, y] += definition.TerrainHeightOffset;
                        mHeights[x, y] *= definition.TerrainHeightMultiplier;
                    }
                }
            }

            return true;
        }

        // Add random craters depending on the planet's crater density.
        private bool generateCraters()
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            if (definition.CraterDensity > 0f)
            {
                // Density is turned into a truncated count, so 0.155 gives 15 craters. Each gets a
                // random position on the map, a radius of 20 to 80 world units and a rim height of
                // 0.05 to 0.07, which is 7.5 to 10.5 units.
                int craterCount = (int)(definition.CraterDensity * 100f);
                for (int i = 0; i < craterCount; ++i)
                {
                    Vector2 position = new Vector2(Random.Range(0f, TotalSize), Random.Range(0f, TotalSize));
                    generateCrater(position, Random.Range(20f, 80f), Random.Range(0.05f, 0.07f));
                }
            }

            return true;
        }

        // Add a single crater with a flat center and a raised rim to the heightmap.
        private void generateCrater(Vector2 position, float craterRadius, float craterHeight)
        {
            // World units are turned into samples at 1024/2000. A 40-unit crater has radius
            // round(20.48) + 1 = 21 samples.
            int centerX = Mathf.RoundToInt(position.x * AlphamapSize / TotalSize);
            int centerY = Mathf.RoundToInt(position.y * AlphamapSize / TotalSize);
            int radius = Mathf.RoundToInt(craterRadius * AlphamapSize / TotalSize) + 1;
            // The profile is a flat floor out to 0.2 to 0.3 of the radius, a sine rise to the rim
            // peak at 0.7 to 0.8, then a sine fall to 0 at the edge.
            float innerRadius = Random.Range(0.2f, 0.3f);
            float rimRadius = Random.Range(0.7f, 0.8f);
            float innerWidth = rimRadius - innerRadius;
            float outerWidth = 1f - rimRadius;

            for (int i = -radius; i <= radius; ++i)
            {
                for (int j = -radius; j <= radius; ++j)
                {
                    int x = centerX + i;
                    int y = centerY + j;
                    if (x >= 0 && x < HeightmapSize && y >= 0 && y < HeightmapSize)
                    {
                        float distance = new Vector2(i, j).magnitude / radius;
                        if (distance < 1f)
                        {
                            float offset = 0f;
                            if (distance < innerRadius)
                            {
                                offset = 0f;
                            }
                            else if (distance < rimRadius)
                            {
                                float t = (distance - innerRadius) / innerWidth;
                                // sin runs from -π/2 to π/2 here, so the offset climbs smoothly
                                // from 0 to 1. In the outer ring it runs from π/2 to 3π/2, falling
                                // from 1 to 0.
                                offset = (Mathf.Sin((t - 0.5f) * Mathf.PI) + 1f) * 0.5f;
                            }
                            else
                            {
                                float t = (distance - rimRadius) / outerWidth;
                                offset = (Mathf.Sin((t + 0.5f) * Mathf.PI) + 1f) * 0.5f;
                            }

                            offset *= craterHeight;
                            if (offset > 0f)
                            {
                                // Noise of ±0.01 is added only where the offset is positive, so
                                // the crater floor gets no offset.
                                offset += Random.Range(-0.01f, 0.01f);
                            }

                            float currentHeight = mHeights[x, y];
                            // Ground at or below 0 is replaced by the profile and higher ground
                            // has it added, so a crater never digs. Its floor only levels pits up
                            // to 0.
                            if (currentHeight <= 0f)
                            {
                                mHeights[x, y] = offset;
                            }
                            else
                            {
                                mHeights[x, y] += offset;
                            }
                        }
                    }
                }
            }
        }

        // Calculate the texture weights from the heights and slopes.
        private bool calculateTextures()
        {
            // Only 1024 by 1024 texels, so reading x+1 and y+1 stays inside the 1025 heightmap.
            // Heights are still unclamped here.
            mAlphas = new float[AlphamapSize, AlphamapSize, AlphaLayers];

            for (int y = 0; y < AlphamapSize; ++y)
            {
                for (int x = 0; x < AlphamapSize; ++x)
                {
                    float height = mHeights[x, y];
                    float clampedHeight = Mathf.Clamp01(height);
                    float slope = 0f;
                    if (height > 0f)
                    {
                        // The slope is the sum of height differences to the +x and +y neighbours
                        // in world units, after ×Height. It maps to 0 below 0.1 and to 1 at 2.6. A
                        // sum of 0.01 gives 1.5 units and a weight of 0.56. Ground at or below 0
                        // keeps slope 0.
                        slope = Mathf.Abs(clampedHeight - Mathf.Clamp01(mHeights[x + 1, y])) + Mathf.Abs(clampedHeight - Mathf.Clamp01(mHeights[x, y + 1]));
                        slope *= Height;
                        slope = Mathf.Clamp01((slope - 0.1f) * 0.4f);
                    }

                    // The height factor is 0 within 0.033 of zero (5 units) and reaches 1 at |h| ≥
                    // 0.167 (25 units). Because of abs, deep pits count like high ground.
                    float heightFactor = Mathf.Clamp01(Mathf.Abs(height * 7.5f) - 0.25f);
                    float flatFactor = Mathf.Clamp01(1f - slope);
                    float flat2 = Mathf.Clamp01(flatFactor * heightFactor);

                    mAlphas[x, y, TextureSlope] = slope;
                    mAlphas[x, y, TextureFlat2] = flat2;
                    // flat2 is at most 1 - slope, so the Flat1 weight is never negative and the
                    // three layers add up to 1.
                    mAlphas[x, y, TextureFlat1] = Mathf.Clamp01(1f - flat2 - slope);

                    if (Mathf.Abs(mAlphas[x, y, TextureSlope] + mAlphas[x, y, TextureFlat2] + mAlphas[x, y, TextureFlat1] - 1f) > 0.01f)
                    {
                        Debug.LogWarning("Cell has non 1 sun weights");
                    }
                }
            }

            return true;
        }

        // Place detail objects randomly on nearly flat ground.
        private bool calculateDetails()
        {
            mDetails = new int[DetailSize, DetailSize, DetailLayers];

            for (int y = 0; y < DetailSize; ++y)
            {
                for (int x = 0; x < DetailSize; ++x)
                {
                    // Detail cell (x, y) reads height sample (2x, 2y) because the detail grid has
                    // half the resolution.
                    float height = mHeights[x * 2, y * 2];
                    // Only near-flat ground between -0.015 and 0.005 (about -2.25 to 0.75 units)
                    // gets details. Each layer independently has a 1 in 3 chance of 1 to 4
                    // objects, since the integer Random.Range excludes its maximum.
                    if (height > -0.015f && height < 0.005f)
                    {
                        for (int layer = 0; layer < DetailLayers; ++layer)
                        {
                            mDetails[x, y, layer] = Random.Range(0, 3) == 0 ? Random.Range(1, 5) : 0;
                        }
                    }
                }
            }

            return true;
        }

        // The floor is raised on planets with liquid.
        private bool calculateFloorHeight()
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            // Any non-zero LiquidAmount raises the floor by the full LiquidFloorHeight.
            mFloorHeight = definition.LiquidAmount == 0f ? 0f : LiquidFloorHeight;

            return true;
        }

        // Scatter rocks over the terrain depending on the heights.
        private bool generateRocks()
        {
            mRocks = new GameObject();
            mRocks.name = "Rocks";
            int rockCount = 0;

            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            GameObject[] centralRocks = definition.CentralRocks;
            GameObject[] sideRocks = definition.SideRocks;
            // Keeps a margin of 128 samples, about 250 units, from every map edge and tests every
            // second sample.
            int margin = PatchDetailSize;

            for (int y = margin; y < HeightmapSize - margin; y += 2)
            {
                for (int x = margin; x < HeightmapSize - margin; x += 2)
                {
                    float height = mHeights[x, y];
                    GameObject rock = null;

                    // With no central rocks defined, no rocks are placed at all, including side
                    // rocks.
                    if (centralRocks.Length > 0)
                    {
                        if (definition.LiquidAmount == 0f)
                        {
                            // On dry planets, pits below -0.15 (-22.5 units) get a central rock
                            // with chance 1/40, rising to 1/15 below -0.2. Ground between 0 and
                            // 0.01 gets a side rock with chance 1/35.
                            if (height < -0.15f)
                            {
                                int chance = height < -0.2f ? 15 : 40;
                                if (Random.Range(0, chance) == 0)
                                {
                                    rock = UnityEngine.Object.Instantiate(centralRocks[Random.Range(0, centralRocks.Length)]);
                                }
                            }
                            else if (height >= 0f && height <= 0.01f && Random.Range(0, 35) == 0)
                            {
                                rock = UnityEngine.Object.Instantiate(sideRocks[Random.Range(0, sideRocks.Length)]);
                            }
                        }
                        else
                        {
                            float threshold = getLiquidThresholdheight();
                            float normalizedThreshold = -threshold / Height;
                            // The shore band is centred at half the normalized liquid threshold.
                            // With LiquidAmount 0.5 the threshold is 21 units, or -0.14
                            // normalized, so the band is -0.095 to -0.045.
                            float shoreHeight = normalizedThreshold * 0.5f;
                            if (height > shoreHeight - 0.025f && height < shoreHeight + 0.025f)
                            {
                                if (Random.Range(0, 20) == 0)
                                {
                                    rock = UnityEngine.Object.Instantiate(centralRocks[Random.Range(0, centralRocks.Length)]);
                                }
                            }
                            else if (height >= 0f && height <= 0.01f && Random.Range(0, 35) == 0)
                            {
                                rock = UnityEngine.Object.Instantiate(sideRocks[Random.Range(0, sideRocks.Length)]);
                            }
                        }
                    }

                    if (rock != null)
                    {
                        // Sample indices become world positions through 2000/1025, and every rock
                        // rests at mFloorHeight whatever the local height.
                        float positionX = TotalSize * x / HeightmapSize;
                        float positionZ = TotalSize * y / HeightmapSize;
                        rock.layer = Constants.LayerTerrainRocks;
                        rock.transform.position = new Vector3(positionX, mFloorHeight, positionZ);
                        rock.transform.parent = mRocks.transform;
                        rock.transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
                        rock.name = "Rock " + rockCount;
                        rock.setLayerRecursive(Constants.LayerTerrainRocks);
                        float scale = Random.Range(0.75f, 1.5f);
                        rock.transform.localScale = new Vector3(scale, scale, scale);
                        // Bounds are taken after scaling, so they match the final rock size.
                        mRockBounds.Add(getRockBounds(rock));
                        rockCount++;
                    }
                }
            }

            return true;
        }

        // Depth below which the terrain is covered by liquid.
        private float getLiquidThresholdheight()
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            // The depth in world units below which ground floods: 40 with no liquid, falling to 2
            // when LiquidAmount is 1.
            return 2f + (1f - definition.LiquidAmount) * 38f;
        }

        // Create the liquid plane and adapt the heights to it.
        private bool generateLiquid()
        {
            PlanetDefinition definition = PlanetManager.getCurrentPlanet().getDefinition();
            // Planets without liquid skip this stage, and mLiquid and mLiquidMaterial stay null.
            if (definition.LiquidAmount > 0f)
            {
                mLiquid = GameObject.CreatePrimitive(PrimitiveType.Quad);
                mLiquid.transform.position = new Vector3(TotalSize * 0.5f, LiquidHeight, TotalSize * 0.5f);
                mLiquid.transform.localScale = new Vector3(TotalSize, TotalSize, 1f);
                // A 2000-unit quad centred on the map and turned 90 degrees about x to lie flat.
                mLiquid.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                mLiquid.name = "Liquid";
                mLiquid.setLayerRecursive(Constants.LayerLiquid);

                Renderer renderer = mLiquid.GetComponent<Renderer>();
                renderer.shadowCastingMode = ShadowCastingMode.Off;
                renderer.receiveShadows = true;

                mLiquidMaterial = UnityEngine.Object.Instantiate(ResourceList.getInstance().Materials.Liquid);
                mLiquidMaterial.color = definition.LiquidColor;

                float normalizedFloorHeight = mFloorHeight / Height;
                float threshold = getLiquidThresholdheight();
                float normalizedThreshold = threshold / Height;

                // The border texture fades the liquid near the shore
                mBorderTexture = new Texture2D(AlphamapSize, AlphamapSize, TextureFormat.RGB24, true);
                mBorderTexture.wrapMode = TextureWrapMode.Clamp;
                for (int x = 0; x < AlphamapSize; ++x)
                {
                    for (int y = 0; y < AlphamapSize; ++y)
                    {
                        float averageHeight = (mHeights[x, y + 1] + mHeights[x + 1, y] + mHeights[x, y] + mHeights[x + 1, y + 1]) * 0.25f;
                        float value = 0f;
                        if (averageHeight < -normalizedThreshold)
                        {
                            // Below the threshold, the value drops by 0.2 per world unit of extra
                            // depth. With a 21-unit threshold and an average of -0.16 (-24 units),
                            // it is 1 - 3·0.2 = 0.4. At or above the threshold it is 1.
                            value = 1f - Mathf.Clamp01((-normalizedThreshold - averageHeight) * Height * 0.2f);
                        }
                        else
                        {
                            value = 1f;
                        }
                        mBorderTexture.SetPixel(x, y, new Color(value, value, value));
                    }
                }

                for (int x = 0; x < HeightmapSize; ++x)
                {
                    for (int y = 0; y < HeightmapSize; ++y)
                    {
                        float height = mHeights[x, y];
                        // Ground deeper than the threshold is raised by it, and ground between the
                        // threshold and 0 becomes 0. Then the floor height is added to every
                        // sample. A pit at -0.2 with threshold 0.14 becomes -0.06 + 0.027, about
                        // -5 units, below the liquid at 3, while the levelled band sits at 4.
                        if (height < -normalizedThreshold)
                        {
                            mHeights[x, y] += normalizedThreshold;
                        }
                        else if (height < 0f)
                        {
                            mHeights[x, y] = 0f;
                        }
                        mHeights[x, y] += normalizedFloorHeight;
                    }
                }

                // Apply uploads the pixels set above before the texture is bound to the material.
                mBorderTexture.Apply();
                mLiquidMaterial.SetTexture(ShaderProperty.BorderTex, mBorderTexture);
                mLiquid.GetComponent<Renderer>().material = mLiquidMaterial;
            }

            return true;
        }

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name, null);
            // Only the seed is written, as a float, and it is read back as an int.
            Serialization.serializeFloat(node, "seed", mSeed);
        }

        public void deserialize(XmlNode node)
        {
            mSeed = Serialization.deserializeInt(node["seed"]);
        }

        public float getFactor(int index, float[] factors)
        {
            // Indices past the table's end return 0, so iterateGeneration's depths 8 and 9 get no
            // RandomFactors noise.
            if (index < factors.Length)
            {
                return factors[index];
            }

            return 0f;
        }

        public bool hasTerrain()
        {
            // True from generateAssets until destroy.
            return mTerrains != null;
        }

        public Material getTerrainMaterial()
        {
            // Reads patch (0,0), so it needs the grid that generateAssets builds.
            return mTerrainGrid[0, 0].materialTemplate;
        }

        public Material getBackdropMaterial()
        {
            return mBackdropMaterial;
        }

        public float getFloorHeight()
        {
            // In world units: 0 on dry planets, 4 on planets with liquid.
            return mFloorHeight;
        }

        public Material getLiquidMaterial()
        {
            return mLiquidMaterial;
        }
    }
}
