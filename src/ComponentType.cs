/*
 * Holds the shared definition of a placeable component type: costs, production and consumption
 * lists, recipes, flags, usage animations, sizes and timers, which each subclass constructor fills
 * in before calling initStrings. Names, tooltips, icons and prefab paths are derived from the
 * runtime class name, so a subclass only needs matching string keys and assets. createModel loads
 * one inactive prototype per type instance, parents it under a shared scene group and hands out
 * active copies, while clear destroys that group and the shared mesh list. The fast and slow flags
 * scale both the production period and the condition decay time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public abstract class ComponentType : Localizable
	{
		/// <summary>
		/// Each flag is a distinct single bit, so subclasses combine them into mFlags with |= and
		/// hasFlag tests any one of them with a bitwise AND.
		/// </summary>
		public const int FlagExtractProduction				=	   1;
		public const int FlagSleeper						=	   2;
		public const int FlagRepair							=	   4;
		public const int FlagRequiresOperator				=	   8;
		public const int FlagRelaxing						=	  16;
		public const int FlagCanBeDisabled					=	  32;
		public const int FlagHeal							=	  64;
		public const int FlagNoPowerNeeded					=	 128;
		public const int FlagWallComponent					=	 256;
		public const int FlagSlowProduction					=	1024;
		public const int FlagFastProduction					=	2048;
		public const int FlagHydrating						=	4096;
		public const int FlagTree							=	 32768;
		public const int FlagHangingComponent				=	 65536;
		public const int FlagAlternativeProduction			=	131072;
		public const int FlagAlternativeConsumption			=	262144;
		public const int FlagKeepAnchorPointAwayFromCorridor=	524288;
		public const int FlagStoreProduction				=	1048576;
		public const int FlagQuadrantAutoRotation			=	2097152;
		public const int FlagAutoAnchor						=	4194304;
		public const int FlagSparks							=	8388608;
		public const int FlagFaceCorridor					=	16777216;
		public const int FlagRequiresTracksuit				=	33554432;
		public const int FlagRequiresUncoveredHead			=	67108864;
		public const int FlagDisasterDetector				=	134217728;
		/// <summary>
		/// Name of the scene object under which loadPrefabPath parents every cached prototype and
		/// which clear destroys.
		/// </summary>
		public const string GroupName = "ComponentTypes";

		protected List<ProductionItem>			mProduction;
		protected List<ResourceType>			mResourceConsumption;
		protected List<Recipe>					mRecipes;
		protected List<ResourceType>			mStoredResources;
		protected ResourceAmounts				mConstructionCosts;
		protected int							mFlags = 0;
		protected Specialization				mOperatorSpecialization;
		protected GameObject					mModel;
		protected Texture2D						mIcon;
		protected string						mName;
		protected string						mTooltip;
		protected float[]						mStatusRecoveryTimes;
		protected List<CharacterAnimation>		mUsageAnimations;
		protected CharacterAnimation[]			mTransitionInAnimations;
		protected CharacterAnimation[]			mTransitionOutAnimations;
		protected float							mRadius = 1.0f;
		protected float							mWallSeparation = 1.0f;
		/// <summary>
		/// Unscaled period; getResourceProductionPeriod applies the fast or slow multiplier on top
		/// of it.
		/// </summary>
		protected float							mResourceProductionPeriod = 60.0f;
		/// <summary>
		/// -1 means no embedded count is set; isTransformer treats any other value as set.
		/// </summary>
		protected int							mEmbeddedResourceCount = -1;
		protected CharacterIndicator			mPrimaryStatusRecovery = CharacterIndicator.Count;
		protected int							mPowerGeneration = 0;
		protected int							mOxygenGeneration = 0;
		protected int							mWaterGeneration = 0;
		protected int							mMaxUsers = 1;
		protected string						mOperatedModuleType;
		/// <summary>
		/// -1 means the component never needs maintenance; requiresMaintenance compares against
		/// this raw value, not the flag-scaled one.
		/// </summary>
		protected float							mConditionDecayTime = -1.0f;
		protected float							mMaxUsageTime = -1.0f;
		protected float							mUsageCooldown = -1.0f;
		protected float							mHeight = 2.0f;
		protected int							mHoldResourceCount = 1;
		protected int							mSurveyedConstructionCount = 0;
		protected float							mRepairTime = 60.0f;	// Amount of time for a maintenance task to be added if the component is broken.
		protected Tech							mRequiredTech;
		/// <summary>
		/// When null, createModel loads the prefab named after the class; the pad base classes set
		/// it so pads resolve to crop-named prefabs.
		/// </summary>
		protected string						mPrefabName;
		protected ResourceType					mConsumedResource;
		protected Nullable<Bounds>				mOverrideSelectionBounds;

		/// <summary>
		/// Shared by all component types: loadPrefabPath passes it to calculateSmoothMeshRecursive
		/// and clear destroys everything in it.
		/// </summary>
		private static ObjectList<Mesh> mMeshes = new ObjectList<Mesh>();

		/// <summary>
		/// Destroys the cached prototypes by removing their group object, then the shared meshes;
		/// the null check skips the destroy when no prototype has been loaded yet.
		/// </summary>
		public static void clear()
		{
			// ComponentTypes
			GameObject prefabs = GameObject.Find(GroupName);
			if(prefabs != null)
			{
				UnityEngine.Object.Destroy(prefabs);
			}

			mMeshes.destroyAll();
		}

		/// <summary>
		/// Must run after the subclass has set its flags and production list, because loadTooltip
		/// reads both; a later call overwrites the name and tooltip from an earlier one.
		/// </summary>
		public void initStrings()
		{
			mName = loadName();
			mTooltip = loadTooltip();

			// Load the production cycles' names.
			if(mProduction != null)
			{
				for(int i = 0; i < mProduction.Count; ++i)
				{
					mProduction[i].initStrings();
				}
			}
		}

		public string getName()
		{
			return mName;
		}

		public string getTooltip()
		{
			return mTooltip;
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}

		/// <summary>
		/// The prototype is loaded only on the first call for this instance; every call returns a
		/// fresh copy, so changes to a returned object never reach the cached prototype.
		/// </summary>
		public GameObject createModel()
		{
			if(mModel == null)
			{
				// A set prefab name maps to Prefabs/Components/ plus that name; otherwise the path
				// is Prefabs/Components/Prefab plus the class name, for example PrefabTable for
				// Table.
				if(mPrefabName == null)
				{
					// Use the class name to load the prefab.
					mModel = loadPrefab();
				}
				else
				{
					mModel = loadPrefab(mPrefabName);
				}

				if(mModel == null)
				{
					Debug.LogWarning("Model is null: " + getName());
				}
			}

			GameObject instance = UnityEngine.Object.Instantiate(mModel) as GameObject;
			// The prototype was deactivated in loadPrefabPath, so its copy starts inactive and has
			// to be switched on here.
			instance.SetActive(true);

			return instance;
		}

		public List<ProductionItem> getProduction()
		{
			return mProduction;
		}

		public List<ResourceType> getStoredResources()
		{
			return mStoredResources;
		}

		public List<Recipe> getRecipes()
		{
			return mRecipes;
		}

		public List<ResourceType> getResourceConsumption()
		{
			return mResourceConsumption;
		}

		public bool consumesResource(ResourceType resourceType)
		{
			// Types that never added consumption have a null list and return false here instead of
			// throwing.
			return mResourceConsumption != null && mResourceConsumption.Contains(resourceType);
		}

		public float getResourceProductionPeriod()
		{
			// Example: a pad period of 540 gives 405 with the fast flag, 675 with the slow flag,
			// and 506.25 if both were set, since the multipliers apply in turn.
			float productionPeriod = mResourceProductionPeriod;

			if((this.mFlags & ComponentType.FlagFastProduction) != 0)
			{
				productionPeriod *= 0.75f;
			}
			if((this.mFlags & ComponentType.FlagSlowProduction) != 0)
			{
				productionPeriod *= 1.25f;
			}

			return productionPeriod;
		}

		public int getEmbeddedResourceCount()
		{
			return mEmbeddedResourceCount;
		}

		public float getStatusRecoveryTime(CharacterIndicator status)
		{
			// The array is indexed by the indicator's numeric value, so when set it needs an entry
			// for each indicator asked for; with no array every recovery time is 0.
			if(mStatusRecoveryTimes != null)
			{
				return mStatusRecoveryTimes[(int)status];
			}
			else
			{
				return 0.0f;
			}
		}

		public CharacterIndicator getPrimaryStatusRecovery()
		{
			return mPrimaryStatusRecovery;
		}

		public List<CharacterAnimation> getUsageAnimations()
		{
			return mUsageAnimations;
		}

		public virtual string getUsageDescription()
		{
			return StringList.get("using", getName());
		}

		public virtual string getPassiveUsageDescription(string user)
		{
			return StringList.get("being_used", user);
		}

		public CharacterAnimation[] getTransitionInAnimations()
		{
			return mTransitionInAnimations;
		}

		public CharacterAnimation[] getTransitionOutAnimations()
		{
			return mTransitionOutAnimations;
		}

		public bool hasFlag(int flag)
		{
			return (mFlags & flag) != 0;
		}

		public bool isTransformer()
		{
			// DrinksMachine, MealMaker and Workbench meet all three conditions; TissueSynthesizer
			// consumes nothing, so it is a producer but not a transformer.
			return mProduction != null && mResourceConsumption != null && mEmbeddedResourceCount != -1;
		}

		public bool isProducer()
		{
			return mProduction != null;
		}

		public ResourceAmounts getConstructionCosts()
		{
			return mConstructionCosts;
		}

		public float getConditionDecayTime()
		{
			// Uses the same multipliers as the production period, so the pads' 720 becomes 540
			// when fast and 900 when slow.
			float conditionDecayTime = mConditionDecayTime;

			if((this.mFlags & ComponentType.FlagFastProduction) != 0)
			{
				conditionDecayTime *= 0.75f;
			}
			if((this.mFlags & ComponentType.FlagSlowProduction) != 0)
			{
				conditionDecayTime *= 1.25f;
			}

			return conditionDecayTime;
		}

		public bool requiresMaintenance()
		{
			return mConditionDecayTime != -1.0f;
		}

		public int getPowerGeneration()
		{
			return mPowerGeneration;
		}

		public int getWaterGeneration()
		{
			return mWaterGeneration;
		}

		public int getMaxUsers()
		{
			return mMaxUsers;
		}

		public int getOxygenGeneration()
		{
			return mOxygenGeneration;
		}

		public Specialization getOperatorSpecialization()
		{
			return mOperatorSpecialization;
		}

		public float getMaxUsageTime()
		{
			return mMaxUsageTime;
		}

		public float getUsageCooldown()
		{
			return mUsageCooldown;
		}

		public float getRadius()
		{
			return mRadius;
		}

		public float getWallSeparation()
		{
			return mWallSeparation;
		}

		protected Texture2D loadIcon(Color color)
		{
			// Because GetType returns the runtime type, these paths and keys use the concrete
			// subclass name even when called from a base-class constructor.
			return ResourceUtil.loadIconColor("Components/icon_" + Util.camelCaseToLowercase(GetType().Name), color);
		}

		protected Texture2D loadIcon()
		{
			return ResourceUtil.loadIconColor("Components/icon_" + Util.camelCaseToLowercase(GetType().Name));
		}

		protected string loadName()
		{
			string key = "component_" + Util.camelCaseToLowercase(GetType().Name);

			// A missing key only logs a warning; the lookup still runs and its result is returned.
			if(!StringList.exists(key))
			{
				Debug.LogWarning("Component string not found: " + key);
			}

			return StringList.get(key);
		}

		protected string loadTooltip()
		{
			string key = "tooltip_" + Util.camelCaseToLowercase(GetType().Name);
			// Each optional part ends in a newline and the result is trimmed, so no leading or
			// trailing newline remains whichever parts are present.
			string tooltip = string.Empty;

			if(StringList.exists(key))
			{
				tooltip += StringList.get(key) + "\n";
			}

			if(this is VegetablePad || this is VegetablePadStarchy)
			{
				tooltip += StringList.get("tooltip_vegetable_pad") + "\n";
			}
			if((mFlags & ComponentType.FlagFastProduction) != 0)
			{
				tooltip += StringList.get("tooltip_fast_production") + ".\n";
			}
			if((mFlags & ComponentType.FlagSlowProduction) != 0)
			{
				tooltip += StringList.get("tooltip_slow_production") + ".\n";
			}

			if(mProduction != null)
			{
				// One starchy line is added per production entry whose resource is starch; the
				// starchy pads each add a single starch entry, so they get it once.
				for(int i = 0; i < mProduction.Count; ++i)
				{
					if(mProduction[i].getResourceType() == ResourceTypeList.StarchInstance)
					{
						tooltip += StringList.get("tooltip_starchy") + ".\n";
					}
				}
			}

			return tooltip.Trim();
		}

		protected GameObject loadPrefab()
		{
			return loadPrefabPath("Prefabs/Components/Prefab" + GetType().Name);
		}

		protected static GameObject loadPrefab(string name)
		{
			return loadPrefabPath("Prefabs/Components/" + name);
		}

		protected static GameObject loadPrefabPath(string path)
		{
			GameObject prefab = ResourceUtil.loadPrefab(path);
			// The calls below act on this scene copy, not on the loaded asset itself.
			GameObject instance = GameObject.Instantiate(prefab);
			instance.calculateSmoothMeshRecursive(mMeshes);
			instance.SetActive(false);

			// Create a parent game object where all the component prefabs will be stored as children.
			// These are cached for quicker loading every time a new component is built.
			GameObject prefabs = GameObject.Find(GroupName);
			if(prefabs == null)
			{
				// Created on the first prototype load and again after clear has destroyed it.
				prefabs = new GameObject();
				prefabs.name = GroupName;
			}

			// Passing false keeps the prototype's local position, rotation and scale rather than
			// adjusting them to preserve its world placement.
			instance.transform.SetParent(prefabs.transform, false);
			
			return instance;
		}

		public float getHeight()
		{
			return mHeight;
		}

		public void addResourceConsumption<T>()
		{
			// These add methods create their list on first use and append without checking for
			// duplicates, so repeated calls give repeated entries, as the pads rely on.
			if(mResourceConsumption == null)
			{
				mResourceConsumption = new List<ResourceType>();
			}
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<T>());
		}

		public void addResourceProduction<T>(ResourceSubtype subtype = 0)
		{
			if(mProduction == null)
			{
				mProduction = new List<ProductionItem>();
			}
			mProduction.Add(new ProductionItem(TypeList<ResourceType, ResourceTypeList>.find<T>(), subtype));
		}

		public void addBotProduction<T>()
		{
			if(mProduction == null)
			{
				mProduction = new List<ProductionItem>();
			}
			mProduction.Add(new ProductionItem(TypeList<Specialization, SpecializationList>.find<T>()));
		}

		public void addRecipe(ResourceSubtype ingredient1, ResourceSubtype meal)
		{
			if(mRecipes == null)
			{
				mRecipes = new List<Recipe>();
			}
			mRecipes.Add(new Recipe(ingredient1, meal));
		}

		public void addRecipe(ResourceSubtype ingredient1, ResourceSubtype ingredient2, ResourceSubtype meal)
		{
			if(mRecipes == null)
			{
				mRecipes = new List<Recipe>();
			}
			mRecipes.Add(new Recipe(ingredient1, ingredient2, meal));
		}

		public void addRecipe(ResourceSubtype ingredient1, ResourceSubtype ingredient2, ResourceSubtype ingredient3, ResourceSubtype meal)
		{
			if(mRecipes == null)
			{
				mRecipes = new List<Recipe>();
			}
			mRecipes.Add(new Recipe(ingredient1, ingredient2, ingredient3, meal));
		}

		public int getHoldResourceCount()
		{
			return mHoldResourceCount;
		}

		public ModuleType getOperatedModuleType()
		{
			// Looked up by the stored name on each call; null when no name was set.
			if(mOperatedModuleType != null)
			{
				return TypeList<ModuleType, ModuleTypeList>.find(mOperatedModuleType);
			}

			return null;
		}

		public int getSurveyedConstructionCount()
		{
			return mSurveyedConstructionCount;
		}

		public Tech getRequiredTech()
		{
			return mRequiredTech;
		}

		public ResourceType getConsumedResource()
		{
			return mConsumedResource;
		}

		protected void addUsageAnimation(CharacterAnimationType animationType, CharacterProp prop1 = CharacterProp.Count, CharacterProp prop2 = CharacterProp.Count)
		{
			if(mUsageAnimations == null)
			{
				mUsageAnimations = new List<CharacterAnimation>();
			}
			mUsageAnimations.Add(new CharacterAnimation(animationType, prop1, prop2));
		}

		public float getRepairTime()
		{
			return mRepairTime;
		}

		/// <summary>
		/// Precondition: mRecipes must be non-null. Traced on MealMaker: the tracked meal starts as
		/// Basic, so Salad gets a leading newline, the first Pasta one newline and the next three
		/// none, Burger one, and the closing Basic recipe adds a newline but no description.
		/// </summary>
		public string getRecipeDescription()
		{
			string recipeDescription = string.Empty;
			ResourceSubtype currentSubtype = ResourceSubtype.Basic;

			for(int i = 0; i < mRecipes.Count; ++i)
			{
				Recipe recipe = mRecipes[i];

				// Cluster dishes by meal, which is the last ingredient in the recipe.
				// This works because the recipes have been conveniently added grouped together.
				if(currentSubtype != recipe.getMeal())
				{
					recipeDescription += "\n";
				}

				if(recipe.getMeal() != ResourceSubtype.Basic)
				{
					recipeDescription += recipe.getDescription() + "\n";
				}

				currentSubtype = recipe.getMeal();
			}

			return recipeDescription;
		}

		public Nullable<Bounds> getOverrideSelectionBounds()
		{
			return mOverrideSelectionBounds;
		}
	}
}
