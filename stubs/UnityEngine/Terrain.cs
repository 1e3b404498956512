// Part of the engine stand-in: stands in for the engine's terrain (Terrain, TerrainData with heights, alphamaps
// and detail layers, SplatPrototype, DetailPrototype). Heights are stored and read back, the collider
// (TerrainCollider in Physics.cs) uses them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DetailRenderMode { VertexLit = 1, Grass = 2 }

    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Texture2D normalMap { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
    }

    public sealed class DetailPrototype
    {
        public GameObject prototype { get; set; }
        public bool usePrototypeMesh { get; set; }
        public DetailRenderMode renderMode { get; set; } = DetailRenderMode.Grass;
        public Color dryColor { get; set; } = new Color(0.8039216f, 0.7372549f, 0.1019608f);
        public Color healthyColor { get; set; } = new Color(0.2627451f, 0.9764706f, 0.1647059f);
        public float minWidth { get; set; } = 1f;
        public float maxWidth { get; set; } = 2f;
        public float minHeight { get; set; } = 1f;
        public float maxHeight { get; set; } = 2f;
        public float noiseSpread { get; set; } = 0.1f;
    }

    /// <summary>Heightmap ([z, x] arrays as the engine's API, values 0..1 scaled by size.y), alphamaps and detail layers.</summary>
    public sealed class TerrainData : Object
    {
        float[,] mHeights = new float[33, 33];
        float[,,] mAlphamaps = new float[0, 0, 0];
        int mAlphamapResolution = 512;
        readonly List<int[,]> mDetails = new List<int[,]>();
        int mDetailResolution = 1024;
        Texture2D[] mAlphamapTextures = new Texture2D[0];
        bool mAlphamapTexturesDirty;
        SplatPrototype[] mSplats = new SplatPrototype[0];

        public Vector3 size { get; set; } = new Vector3(2000f, 600f, 2000f);
        public int baseMapResolution { get; set; } = 1024;
        public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];

        public int heightmapResolution
        {
            get => mHeights.GetLength(0);
            // The value is used exactly as given and the old heights are dropped. Unity rounds the
            // resolution to a supported power of two plus one.
            set => mHeights = new float[value, value];
        }

        public int alphamapResolution
        {
            get => mAlphamapResolution;
            set { mAlphamapResolution = value; resizeAlphamaps(mSplats.Length); }
        }

        public SplatPrototype[] splatPrototypes
        {
            get => mSplats;
            set { mSplats = value; resizeAlphamaps(value.Length); }
        }

        void resizeAlphamaps(int layers)
        {
            int res = mAlphamapResolution;
            mAlphamaps = new float[res, res, layers];
            if (layers > 0) for (int y = 0; y < res; y++) for (int x = 0; x < res; x++) mAlphamaps[y, x, 0] = 1f;
            mAlphamapTexturesDirty = true;
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            // There is no range check here, so a region outside the heightmap throws an index
            // exception from the array. Unity checks the bounds and raises its own argument error.
            var result = new float[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) result[y, x] = mHeights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++) mHeights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int layers = mAlphamaps.GetLength(2);
            var result = new float[height, width, layers];
            for (int j = 0; j < height; j++) for (int i = 0; i < width; i++) for (int l = 0; l < layers; l++) result[j, i, l] = mAlphamaps[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            if (map.GetLength(2) != mAlphamaps.GetLength(2)) resizeAlphamaps(map.GetLength(2));
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++) mAlphamaps[y + j, x + i, l] = map[j, i, l];
            mAlphamapTexturesDirty = true;
        }

        /// <summary>The alphamaps packed four layers a texture (r, g, b, a).</summary>
        public Texture2D[] alphamapTextures
        {
            get
            {
                if (!mAlphamapTexturesDirty) return mAlphamapTextures;
                int res = mAlphamapResolution, layers = mAlphamaps.GetLength(2);
                var textures = new Texture2D[(layers + 3) / 4];
                for (int k = 0; k < textures.Length; k++)
                {
                    textures[k] = new Texture2D(res, res) { name = "alphamap" + k };
                    var pixels = new Color[res * res];
                    for (int y = 0; y < res; y++)
                        for (int x = 0; x < res; x++)
                        {
                            var c = new Vector4();
                            for (int l = 0; l < 4 && k * 4 + l < layers; l++) c[l] = mAlphamaps[y, x, k * 4 + l];
                            pixels[y * res + x] = c;
                        }
                    textures[k].SetPixels(pixels);
                }
                mAlphamapTextures = textures;
                mAlphamapTexturesDirty = false;
                return textures;
            }
        }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            // resolutionPerPatch is ignored here. Unity uses it to split the detail layers into
            // patches for rendering.
            mDetailResolution = detailResolution;
            mDetails.Clear();
        }

        int[,] detailLayer(int layer)
        {
            while (mDetails.Count <= layer) mDetails.Add(new int[mDetailResolution, mDetailResolution]);
            return mDetails[layer];
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] d = detailLayer(layer);
            var result = new int[height, width];
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) result[y, x] = d[yBase + y, xBase + x];
            return result;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            int[,] d = detailLayer(layer);
            for (int y = 0; y < details.GetLength(0); y++) for (int x = 0; x < details.GetLength(1); x++) d[yBase + y, xBase + x] = details[y, x];
        }

        /// <summary>World position of heightmap sample (x, z) for a terrain at origin.</summary>
        internal Vector3 vertex(int x, int z, Vector3 origin)
        {
            int res = heightmapResolution;
            return origin + new Vector3(x * size.x / (res - 1), mHeights[z, x] * size.y, z * size.z / (res - 1));
        }

        /// <summary>Height (world units above the terrain's origin) at local x/z, linear over the two triangles of each cell.</summary>
        internal float interpolatedHeight(float x, float z)
        {
            int res = heightmapResolution;
            float fx = Mathf.Clamp(x / size.x, 0f, 1f) * (res - 1), fz = Mathf.Clamp(z / size.z, 0f, 1f) * (res - 1);
            int i = Math.Min((int)fx, res - 2), j = Math.Min((int)fz, res - 2);
            float u = fx - i, v = fz - j;
            float h00 = mHeights[j, i], h10 = mHeights[j, i + 1], h01 = mHeights[j + 1, i], h11 = mHeights[j + 1, i + 1];
            float h = v > u ? h00 + (h11 - h01) * u + (h01 - h00) * v : h00 + (h10 - h00) * u + (h11 - h10) * v;
            return h * size.y;
        }

        internal override Object cloneInternal()
        {
            var copy = (TerrainData)base.cloneInternal();
            copy.mHeights = (float[,])mHeights.Clone();
            copy.mAlphamaps = (float[,,])mAlphamaps.Clone();
            copy.mAlphamapTexturesDirty = true;
            return copy;
        }
    }

    public sealed class Terrain : Behaviour
    {
        public enum MaterialType { Custom = 3 }

        public TerrainData terrainData { get; set; }
        public Material materialTemplate { get; set; }
        public MaterialType materialType { get; set; }
        public float basemapDistance { get; set; } = 1000f;
        public bool castShadows { get; set; } = true;
        public float detailObjectDensity { get; set; } = 1f;
        public float detailObjectDistance { get; set; } = 80f;
        public float heightmapPixelError { get; set; } = 5f;

        /// <summary>
        /// Does nothing here. Unity uses the neighbours to match level-of-detail seams along shared
        /// terrain edges.
        /// </summary>
        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom) { }

        /// <summary>A scene object "Terrain" with a Terrain and a TerrainCollider sharing the data.</summary>
        public static GameObject CreateTerrainGameObject(TerrainData data)
        {
            var go = new GameObject("Terrain");
            go.AddComponent<Terrain>().terrainData = data;
            go.AddComponent<TerrainCollider>().terrainData = data;
            return go;
        }
    }
}
