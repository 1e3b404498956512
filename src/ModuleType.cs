/*
 * Holds the fixed definition of a buildable module kind: per-size models, generation and storage
 * rates, costs, flags and localized strings, with concrete subclasses filling the protected
 * fields. Many values are stored per size index. Getters that take a sizeIndex either read the
 * matching array entry or return a default when the array is unset. Prefab models, icon and
 * strings are found by the subclass's class name with ModuleType removed. Models are loaded lazily
 * on the first createModel and kept as inactive templates under one shared scene object, which
 * clear destroys along with the cached smoothed meshes.
 */
namespace Planetbase
{
    using System.Collections.Generic;

    public abstract class ModuleType : Localizable
    {
        public enum LayoutType
        {
            Normal,
            Circular,
            Cross
        }

        public enum Panel
        {
            LandingPermissions,
            SecurityControls,
            ManufacturingLimits,
            Invalid // No panel available
        }

        /// <summary>
        /// Bit flags combined into mFlags and tested with hasFlag; a type can set several.
        /// </summary>
        public const int FlagLandingPad = 1 << 0;
        public const int FlagMine = 1 << 1;
        public const int FlagAirlock = 1 << 2;
        public const int FlagStorage = 1 << 3;
        public const int FlagDome = 1 << 4;
        public const int FlagLightAtNight = 1 << 5;
        public const int FlagNeedsWind = 1 << 6;
        public const int FlagNeedsLight = 1 << 7;
        public const int FlagNoFoundations = 1 << 8;
        public const int FlagDeadEnd = 1 << 10;
        public const int FlagWalkable = 1 << 11;
        public const int FlagBlinkingLights = 1 << 12;
        public const int FlagSnapComponents = 1 << 13;
        public const int FlagStarport = 1 << 14;
        public const int FlagAutoRotate = 1 << 15;
        public const int FlagAnimated = 1 << 16;
        public const int FlagCylindricalBase = 1 << 17;
        public const int FlagRemotelyOperated = 1 << 18;
        public const int FlagScanAnimation = 1 << 19;
        public const int FlagPriorityControls = 1 << 20;
        public const int FlagAntiMeteorLaser = 1 << 21;
        public const int FlagLightningRod = 1 << 22;
        public const int FlagDisasterDetector = 1 << 23;
        public static class EFlags { public const int DeadEnd = FlagDeadEnd; }

        protected LayoutType mLayoutType;
        /// <summary>
        /// Size bounds are size indexes, not counts; the same index selects entries in mModels,
        /// mBaseCosts and the per-size arrays below.
        /// </summary>
        protected int mMaxSize = 2;
        protected int mMinSize;
        protected int mDefaultSize = 1;
        protected int mExtraSize;
        /// <summary>
        /// Once this tech is acquired, getMaxSize returns mExtraSize instead of mMaxSize.
        /// </summary>
        protected Tech mExtraSizeTech;
        protected bool mBaseType;
        protected int mPowerStorageCapacity;
        protected int mWaterStorageCapacity;
        protected int mOxygenGeneration;
        protected int mPowerGeneration;
        protected int mWaterGeneration;
        protected bool mExterior;
        /// <summary>
        /// One template model per valid size, filled by loadPrefabs; entries outside the loaded
        /// range stay null.
        /// </summary>
        protected UnityEngine.GameObject[] mModels = new UnityEngine.GameObject[Module.ValidSizes.Length];
        protected float mHeight = 1f;
        protected int mMaxUsers = 1;
        protected ComponentType[] mComponentTypes;
        /// <summary>
        /// When set, getComponentTypes uses this per-size list in place of mComponentTypes.
        /// </summary>
        protected ComponentType[][] mComponentTypesSizes;
        /// <summary>
        /// Refers to the shared static BaseCosts array, so writing into its elements would change
        /// the cost for every type still using it; a subclass can assign its own array.
        /// </summary>
        protected int[] mBaseCosts = BaseCosts;
        protected UnityEngine.Texture2D mIcon;
        protected string mName;
        protected string mTooltip;
        protected int mFlags;
        /// <summary>
        /// A non-null fixed cost overrides the per-size calculation in calculateCost.
        /// </summary>
        protected ResourceAmounts mCost;
        protected float mCondicionDecayTime;
        protected ResourceType mRepairResource;
        protected List<UnityEngine.Vector2>[] mResourcePositions;
        /// <summary>
        /// Invalid is the default for types that have no related panel.
        /// </summary>
        protected Panel mRelatedPanel = Panel.Invalid;
        protected int mPrestige;
        protected float[] mRadioInterceptionChances;
        protected float[] mDisasterInterceptionChances;
        protected ModuleTypeRef mRequiredStructure;
        protected float mExteriorNavRadius;
        protected float[] mActionRadius;
        protected int[] mPowerCollection;

        public static readonly int[] BaseCosts = { 1, 2, 4, 7, 10 };
        public static string GroupName = "ModuleTypes";
        /// <summary>
        /// Shared by all module types; it collects the meshes produced by
        /// calculateSmoothMeshRecursive so that clear can destroy them.
        /// </summary>
        private static ObjectList<UnityEngine.Mesh> mMeshes = new ObjectList<UnityEngine.Mesh>();

        /// <summary>
        /// Destroys the shared group that holds every loaded template model, and also all cached
        /// meshes.
        /// </summary>
        public static void clear()
        {
            UnityEngine.GameObject group = UnityEngine.GameObject.Find(GroupName);
            if ( group != null )
            {
                UnityEngine.Object.Destroy(group);
            }
            mMeshes.destroyAll();
        }

        public string getName()
        {
            return mName;
        }

        public string getTooltip()
        {
            return mTooltip;
        }

        public UnityEngine.Texture2D getIcon()
        {
            return mIcon;
        }

        /// <summary>
        /// Loads the templates on first use, then returns an active clone of the template for
        /// sizeIndex; both checks only log errors, and instantiation still proceeds.
        /// </summary>
        public UnityEngine.GameObject createModel(int sizeIndex)
        {
            loadPrefabs();

            // We must have an error with size indexes
            if ( sizeIndex < mMinSize )
            {
                UnityEngine.Debug.LogError("Trying to create " + getName() + " of size " + sizeIndex
                    + " and min is " + mMinSize);
            }

            UnityEngine.GameObject model = null;
            if ( mModels[sizeIndex] == null )
            {
                UnityEngine.Debug.LogError("Model for " + GetType().Name + sizeIndex + " is NULL");
            }

            model = UnityEngine.Object.Instantiate(mModels[sizeIndex]);
            model.name = "Module Model";
            model.SetActive(true);

            return model;
        }

        public virtual bool isExterior()
        {
            return mExterior;
        }

        /// <summary>
        /// Scales the base value by sizeFactor, rounds it, then applies planet penalties with
        /// integer math. For example, 1000 at factor 1.5 gives 1500. That is halved to 750 in low
        /// light for a light-needing type, or becomes 1500*66/100 = 990 in a thin atmosphere for a
        /// wind-needing type. A type with both flags takes both cuts.
        /// </summary>
        public int getPowerGeneration(float sizeFactor, Planet.Quantity lightAmount, Planet.Quantity almosphereDensity)
        {
            int result = UnityEngine.Mathf.RoundToInt(mPowerGeneration*sizeFactor);
            if( lightAmount == Planet.Quantity.Low && hasFlag(FlagNeedsLight) )
            {
                result /= 2;
            }

            if ( almosphereDensity == Planet.Quantity.Low && hasFlag(FlagNeedsWind) )
            {
                result = result*66/100;
            }

            return result;
        }

        public int getWaterGeneration(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mWaterGeneration*sizeFactor);
        }

        public int getOxygenGeneration(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mOxygenGeneration*sizeFactor);
        }

        public int getPowerStorageCapacity(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mPowerStorageCapacity*sizeFactor);
        }

        public int getWaterStorageCapacity(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mWaterStorageCapacity*sizeFactor);
        }

        public bool isBaseType()
        {
            return mBaseType;
        }

        public int getMinSize()
        {
            return mMinSize;
        }

        public int getMaxSize()
        {
            if ( mExtraSizeTech != null && TechManager.getInstance().isAcquired(mExtraSizeTech) )
            {
                return mExtraSize;
            }

            return mMaxSize;
        }

        public int getExtraSize()
        {
            return mExtraSize;
        }

        public Tech getExtraSizeTech()
        {
            return mExtraSizeTech;
        }

        public int getDefaultSize()
        {
            return mMinSize;
        }

        public ComponentType[] getComponentTypes(int sizeIndex)
        {
            // Per-size lists take precedence; without them every size shares mComponentTypes.
            if ( mComponentTypesSizes == null )
            {
                return mComponentTypes;
            }
            return mComponentTypesSizes[sizeIndex];
        }

        public ResourceAmounts getCost()
        {
            return mCost;
        }

        public bool hasFlag(int flag)
        {
            return ((mFlags & flag) != 0);
        }

        public float getHeight()
        {
            return mHeight;
        }

        protected UnityEngine.GameObject loadPrefab(int sizeIndex)
        {
            // The path uses the class name minus ModuleType and a 1-based size suffix, so
            // ModuleTypeBioDome at index 2 loads Prefabs/Modules/PrefabBioDome3.
            string moduleResource = "Prefabs/Modules/Prefab" + GetType().Name.Replace("ModuleType", string.Empty) + (sizeIndex + 1);
            UnityEngine.GameObject prefab = ResourceUtil.loadPrefab(moduleResource);

            UnityEngine.GameObject model = UnityEngine.Object.Instantiate(prefab);

            // Smoothed meshes are registered in the shared mMeshes list so that clear can destroy
            // them later.
            model.calculateSmoothMeshRecursive(mMeshes);

            if ( model.GetComponent<UnityEngine.Collider>() != null )
            {
                UnityEngine.Debug.LogWarning(moduleResource + " has collision in the root");
            }

            // All templates go under one named group object, which is created on first need and
            // reused by later loads.
            UnityEngine.GameObject group = UnityEngine.GameObject.Find(GroupName);
            if ( group == null )
            {
                group = new UnityEngine.GameObject();
                group.name = GroupName;
            }

            model.transform.SetParent(group.transform, false);
            // Kept inactive as a template; createModel activates each clone.
            model.SetActive(false);

            return model;
        }

        protected void loadPrefabs()
        {
            // The min-size slot serves as the loaded marker, so once it is filled the whole range
            // is assumed present. Indexes mMinSize through mMaxSize inclusive are loaded, plus
            // mExtraSize when it lies beyond that range; any gap between them stays null.
            if ( mModels[mMinSize] == null )
            {
                for ( int i = mMinSize; i <= mMaxSize; ++i )
                {
                    mModels[i] = loadPrefab(i);
                }
                if ( mExtraSize > mMaxSize )
                {
                    mModels[mExtraSize] = loadPrefab(mExtraSize);
                }
            }
        }

        protected UnityEngine.Texture2D loadIcon()
        {
            string iconName = "Modules/icon_" + Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            return ResourceUtil.loadIconColor(iconName);
        }

        /// <summary>
        /// Smaller sizes get longer decay times: a base of 100 gives 150 at index 0, 125 at index 1
        /// and 100 at any larger index.
        /// </summary>
        public float getConditionDecayTime(int sizeIndex)
        {
            float result = mCondicionDecayTime;
            if ( sizeIndex == 0 )
            {
                result *= 1.5f;
            }
            else if ( sizeIndex == 1 )
            {
                result *= 1.25f;
            }
            return result;
        }

        public LayoutType getLayoutType()
        {
            return mLayoutType;
        }

        public int getMaxUsers()
        {
            return mMaxUsers;
        }

        public ResourceType getRepairResource()
        {
            return mRepairResource;
        }

        /// <summary>
        /// A fixed mCost wins. Otherwise the cost is mBaseCosts[sizeIndex] metal, plus the same
        /// amount of bioplastic for interior types. With the default table, index 2 gives 4 metal
        /// and 4 bioplastic, or 4 metal alone for an exterior type.
        /// </summary>
        public virtual ResourceAmounts calculateCost(int sizeIndex)
        {
            if ( mCost != null )
            {
                return mCost;
            }

            ResourceAmounts cost = new ResourceAmounts();
            int baseCost = mBaseCosts[sizeIndex];
            cost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), baseCost);
            if ( !isExterior() )
            {
                cost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), baseCost);
            }

            return cost;
        }

        public List<UnityEngine.Vector2> getResourcePositions(int sizeIndex)
        {
            // Returns null when the type defines no resource positions, so callers must handle
            // that case.
            if ( mResourcePositions != null )
            {
                return mResourcePositions[sizeIndex];
            }

            return null;
        }

        public int getPrestige()
        {
            return mPrestige;
        }

        /// <summary>
        /// Per-size chance arrays are optional; a type without one reports 0 for every size.
        /// </summary>
        public float getRadioInterceptionChance(int sizeIndex)
        {
            if ( mRadioInterceptionChances != null )
            {
                return mRadioInterceptionChances[sizeIndex];
            }
            return 0f;
        }

        public float getDisasterInterceptionChance(int sizeIndex)
        {
            if ( mDisasterInterceptionChances != null )
            {
                return mDisasterInterceptionChances[sizeIndex];
            }
            return 0f;
        }

        /// <summary>
        /// Mirrors one offset into all four quadrants, so (1, 2) adds (1, 2), (1, -2), (-1, 2) and
        /// (-1, -2); a zero coordinate yields duplicate points.
        /// </summary>
        protected static void addQuadrantPositions(List<UnityEngine.Vector2> positions, float x, float y)
        {
            positions.Add(new UnityEngine.Vector2(x, y));
            positions.Add(new UnityEngine.Vector2(x, -y));
            positions.Add(new UnityEngine.Vector2(-x, y));
            positions.Add(new UnityEngine.Vector2(-x, -y));
        }

        protected string loadName()
        {
            string name = Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            // A missing key only logs a warning, and the lookup still runs.
            if ( !StringList.exists(name) )
            {
                UnityEngine.Debug.LogWarning("Module string not found: " + name);
            }

            return StringList.get(name);
        }

        protected string loadTooltip()
        {
            string tooltipName = "tooltip_" + Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            string tooltip = string.Empty;
            // Types without a tooltip key get an empty string, and the dead-end note is appended
            // only to an existing tooltip; Trim drops the trailing newline when no note follows.
            if ( StringList.exists(tooltipName) )
            {
                tooltip = StringList.get(tooltipName) + '\n';
                if ( hasFlag(FlagDeadEnd) )
                {
                    tooltip += StringList.get("tooltip_dead_end");
                }
            }
            return tooltip.Trim();
        }

        public ModuleType getRequiredModuleType()
        {
            return mRequiredStructure.get();
        }

        public float getExteriorNavRadius()
        {
            return mExteriorNavRadius;
        }

        /// <summary>
        /// Fills mName and mTooltip; both stay null until this runs.
        /// </summary>
        public void initStrings()
        {
            mName = loadName();
            mTooltip = loadTooltip();
        }

        public Panel getRelatedPanel()
        {
            return mRelatedPanel;
        }

        public float getActionRadius(int sizeIndex)
        {
            if ( mActionRadius != null )
            {
                return mActionRadius[sizeIndex];
            }

            return 0f;
        }

        /// <summary>
        /// Optional per-size array; like getActionRadius, it returns 0 when the array is unset.
        /// </summary>
        public int getPowerCollection(int sizeIndex)
        {
            if ( mPowerCollection != null )
            {
                return mPowerCollection[sizeIndex];
            }

            return 0;
        }
    }
}
