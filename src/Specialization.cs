/*
 * Defines an abstract specialization that bundles an AI, icons, prefabs, head sets, a tint color,
 * bit flags and localized names, plus human subclasses that fill these fields in their
 * constructors. Models are built by instantiating a male or female prefab, adding filtered human
 * animation clips, swapping the head mesh and material, and tinting cloned materials. Every cloned
 * material is appended to the caller's newMaterials list. The first model built for a gender or
 * for the exterior fills a cached table of 50 animation-name lists indexed by
 * CharacterAnimationType, and getAnimationNames reads those tables. The male table stays null
 * until some model has been created.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Planetbase
{
	// Base specialization.
	public abstract class Specialization : Localizable
	{
		/// <summary>
		/// The base constructor runs before the subclass constructor body, yet the loaders build
		/// keys from GetType(), the runtime subclass, so names resolve to the subclass even here.
		/// </summary>
		public Specialization()
		{
			initStrings();
		}

		public void initStrings()
		{
			// loadName and loadNamePlural fall back to a bot key; loadNameFemale has no such
			// fallback and is called for every type.
			mName = loadName();
			mNameFemale = loadNameFemale();
			mNamePlural = loadNamePlural();
		}
		
		public BaseAi getAi()
		{
			return mAi;
		}
		
		public Texture2D getIcon()
		{
			return mIcon;
		}

		/// <summary>
		/// Falls back to the regular icon when no female icon was set, as for bots and Intruder.
		/// </summary>
		public Texture2D getIconFemale()
		{
			return mIconFemale != null ? mIconFemale : mIcon;
		}

		public string getNamePrefix()
		{
			return mNamePrefix;
		}

		/// <summary>
		/// Regular prefabs with the covered head variants.
		/// </summary>
		public GameObject createModel(ObjectList<Material> newMaterials, Human.Gender gender = Human.Gender.Unknown, int headIndex = 0, int skinColorIndex = 0, int hairColorIndex = 0)
		{
			return createModel(newMaterials, gender, headIndex, skinColorIndex, hairColorIndex, mModel, mModelFemale, false);
		}

        /// <summary>
        /// Same prefabs as createModel, but asks getHead for uncovered heads, which are used only
        /// when the uncovered arrays are non-empty.
        /// </summary>
        public GameObject createUncoveredModel(ObjectList<Material> newMaterials, Human.Gender gender = Human.Gender.Unknown, int headIndex = 0, int skinColorIndex = 0, int hairColorIndex = 0)
        {
            return createModel(newMaterials, gender, headIndex, skinColorIndex, hairColorIndex, mModel, mModelFemale, true);
        }

        /// <summary>
        /// Tracksuit prefabs with uncovered heads, then recolors the outfit to this
        /// specialization's color.
        /// </summary>
        public GameObject createTracksuitModel(ObjectList<Material> newMaterials, Human.Gender gender = Human.Gender.Unknown, int headIndex = 0, int skinColorIndex = 0, int hairColorIndex = 0)
		{
            GameObject model = createModel(newMaterials, gender, headIndex, skinColorIndex, hairColorIndex, mModelTracksuit, mModelTracksuitFemale, true);

            SkinnedMeshRenderer[] renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            for(int i = 0; i < renderers.Length; ++i)
            {
                // Only materials exposing PrimaryTint are cloned; the rest keep the shared prefab
                // material.
                if(renderers[i].sharedMaterial.HasProperty(ShaderProperty.PrimaryTint))
                {
                    // Cloning before SetColor keeps the tint from changing the shared material
                    // that every other instance of the prefab uses.
                    Material material = UnityEngine.Object.Instantiate<Material>(renderers[i].sharedMaterial);
                    renderers[i].material = material;
                    material.SetColor(ShaderProperty.PrimaryTint, mColor);
                    newMaterials.add(material);
                }
            }

            return model;
		}
		
        /// <summary>
        /// Shared builder for every human and bot model. The caller picks the prefab pair and the
        /// covered or uncovered head set.
        /// </summary>
        private GameObject createModel(ObjectList<Material> newMaterials, Human.Gender gender, int headIndex, int skinColorIndex, int hairColorIndex, GameObject maleModel, GameObject femaleModel, bool uncovered)
        {
            // The female prefab is used only for Female with a female prefab present; Male and
            // Unknown, and bots that only set mModel, get maleModel.
            GameObject modelPrefab = (gender == Human.Gender.Female && femaleModel != null ? femaleModel : maleModel);
            GameObject model = UnityEngine.Object.Instantiate<GameObject>(modelPrefab);

            // Clips are added before the name tables below are built, since initAnimationNames
            // looks clips up on this model's Animation component.
            if (hasFlag(Specialization.FlagHuman))
            {
                addHumanAnimations(model, gender, Location.Interior);
            }

            // getHeadCount is 0 when no head arrays were set, as for bots, so the swap is skipped.
            // Otherwise the prefab must have a direct child named "head".
            if (getHeadCount(gender) > 0)
            {
                GameObject head = model.transform.FindChild("head").gameObject;
                SkinnedMeshRenderer headRenderer = head.GetComponent<SkinnedMeshRenderer>();

                // headIndex is used as a raw array index, unlike the color indices below, which
                // wrap.
                GameObject newHead = getHead(gender, headIndex, uncovered);
                SkinnedMeshRenderer newHeadRenderer = newHead.GetComponent<SkinnedMeshRenderer>();
                // The model's own head renderer is kept and only its mesh and material are
                // replaced by the chosen head's.
                headRenderer.sharedMesh = newHeadRenderer.sharedMesh;
                headRenderer.sharedMaterial = newHeadRenderer.sharedMaterial;

                // getEthnicParameters looks at the covered head at the same index, even when an
                // uncovered head was used above.
                EthnicParameters ethnicParameters = getEthnicParameters(gender, headIndex);
                if (ethnicParameters != null)
                {
                    Material material = UnityEngine.Object.Instantiate<Material>(headRenderer.sharedMaterial);
                    newMaterials.add(material);
                    headRenderer.material = material;
                    // Color indices wrap. For example, skinColorIndex 7 with 3 skin colors picks
                    // color 7 % 3 = 1. The hat takes the specialization color.
                    material.SetColor(ShaderProperty.SkinTint, ethnicParameters.SkinColors[skinColorIndex % ethnicParameters.SkinColors.Length]);
                    material.SetColor(ShaderProperty.HairTint, ethnicParameters.HairColors[hairColorIndex % ethnicParameters.HairColors.Length]);
                    material.SetColor(ShaderProperty.HatTint, mColor);
                }
                else
                {
                    // With no matching head tag, the head keeps the shared material, untinted.
                    Debug.LogWarning("Could not find ethnics parameters for " + getName() + ", " + gender + ", " + newHead.name);
                }
            }

            // Male and Unknown share mAnimationNames. It is built once, from the first non-female
            // model, and reused for all later models of this specialization.
            if (gender != Human.Gender.Female && mAnimationNames == null)
            {
                mAnimationNames = new List<string>[50];
                initAnimationNames(model, mAnimationNames, Human.Gender.Male);
            }

            // Without a female prefab, no female table is built, and getAnimationNames falls back
            // to the male table.
            if (gender == Human.Gender.Female && mFemaleAnimationNames == null && femaleModel != null)
            {
                mFemaleAnimationNames = new List<string>[50];
                initAnimationNames(model, mFemaleAnimationNames, Human.Gender.Female);
            }

            // Guest outfit colors come from the appearance indices, so the same appearance always
            // gets the same colors. For example, head 1, skin 2 and hair 0 give 3; with 4 primary
            // and 2 secondary colors this picks primary 3 and secondary 1.
            if (hasFlag(Specialization.FlagGuest))
            {
                SkinnedMeshRenderer[] renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < renderers.Length; ++i)
                {
                    if (renderers[i].sharedMaterial.HasProperty(ShaderProperty.PrimaryTint))
                    {
                        Material material = UnityEngine.Object.Instantiate<Material>(renderers[i].sharedMaterial);
                        renderers[i].material = material;
                        newMaterials.add(material);

                        int combinedIndex = headIndex + skinColorIndex + hairColorIndex;
                        Color[] guestPrimaryColors = CharacterDefinitions.getInstance().GuestPrimaryColors;
                        Color[] guestSecondaryColors = CharacterDefinitions.getInstance().GuestSecondaryColors;

                        material.SetColor(ShaderProperty.PrimaryTint, guestPrimaryColors[combinedIndex % guestPrimaryColors.Length]);
                        material.SetColor(ShaderProperty.SecondaryTint, guestSecondaryColors[combinedIndex % guestSecondaryColors.Length]);
                    }
                }
            }

            model.disablePhysics();

			return model;
		}

		/// <summary>
		/// Adds a fresh Animation component that does not autoplay and is culled by its renderers.
		/// Clips come from the shared human animation list, filtered by name prefix for location
		/// and gender.
		/// </summary>
		private void addHumanAnimations(GameObject model, Human.Gender gender, Location location)
		{
			Animation animation = model.AddComponent<Animation>();
			animation.playAutomatically = false;
			animation.cullingType = AnimationCullingType.BasedOnRenderers;

			foreach (AnimationClip animationClip in ResourceList.getInstance().PrefabHumanAnimations.GetComponent<AnimationList>().Animations)
			{
				if (animationClip != null)
				{
					string animationName = animationClip.name;
					// A repeated name is only logged; the clip is still added if it matches.
					if (animation[animationName] != null)
					{
						Debug.LogWarning("Duplicated animation: " + animationName);
					}

					bool matches = false;

					// "human_walk"-style generic clips match every branch. Astronaut clips match
					// only the exterior, and gendered clips match only their own gender indoors.
					// With gender Unknown indoors, no branch runs, so no clips are added.
					if (location == Location.Exterior)
					{
						matches = animationName.StartsWith("human_astronaut") || (animationName.StartsWith("human_") && !animationName.StartsWith("human_male") && !animationName.StartsWith("human_female"));
					}
					else if (gender == Human.Gender.Male)
					{
						matches = animationName.StartsWith("human_male") || (animationName.StartsWith("human_") && !animationName.StartsWith("human_astronaut") && !animationName.StartsWith("human_female"));
					}
					else if (gender == Human.Gender.Female)
					{
						matches = animationName.StartsWith("human_female") || (animationName.StartsWith("human_") && !animationName.StartsWith("human_astronaut") && !animationName.StartsWith("human_male"));
					}

					if (matches)
					{
						animation.AddClip(animationClip, animationClip.name);
					}
				}
			}
		}

		/// <summary>
		/// Fills all 50 slots by casting the index to CharacterAnimationType. The Animation
		/// component comes from addHumanAnimations or from the prefab itself, as for bots.
		/// </summary>
		protected void initAnimationNames(GameObject model, List<string>[] animationNames, Human.Gender gender)
		{
			Animation animation = model.GetComponent<Animation>();
			for (int i = 0; i < 50; ++i)
			{
				animationNames[i] = findAnimations(animation, (CharacterAnimationType)i, gender);
			}
		}

		private List<string> findAnimations(Animation animation, CharacterAnimationType animationType, Human.Gender gender)
		{
			// Tries 6 prefixes times 7 suffixes, 42 names per type. Matching clips are listed in
			// prefix order, then suffix order.
			string animationBaseName = Util.camelCaseToLowercase(animationType.ToString());

            List<string> prefixes = new List<string>();
            prefixes.Add("human_");
            // The gendered prefix comes from the enum name, so Unknown gives "human_unknown_".
            prefixes.Add("human_" + gender.ToString().ToLower() + "_");
            prefixes.Add("human_astronaut_");
            prefixes.Add("bot_carrier_");
            prefixes.Add("bot_constructor_");
            prefixes.Add("bot_driller_");

			string[] suffixes =
			{
				"",
				"_01",
				"_02",
				"_03",
                "_04",
                "_05",
                "_06"
			};

			// Created lazily, so a type with no clips yields null, not an empty list.
			List<string> result = null;
			for (int i = 0; i < prefixes.Count; ++i)
			{
				for (int j = 0; j < suffixes.Length; ++j)
				{
					string animationName = prefixes[i] + animationBaseName + suffixes[j];
					if (animation[animationName] != null)
					{
						if (result == null)
						{
							result = new List<string>();
						}

						result.Add(animationName);
					}
				}
			}

            // When no clip is found the result is null, not an empty list, and callers see null.
            // Only a missing Idle or Walk is logged.
            if (result == null)
            {
                if (animationType == CharacterAnimationType.Idle || animationType == CharacterAnimationType.Walk)
                {
                    Debug.LogWarning("Could not find animation for specialization: " + GetType().Name + " :" + animationType.ToString());
                }
            }

			return result;
		}

		/// <summary>
		/// The uncovered set is chosen when mUncoveredHeads is non-empty, and then either gender
		/// reads from its uncovered array. Returns null when no heads were set.
		/// </summary>
		private GameObject getHead(Human.Gender gender, int index, bool uncovered = false)
		{
            if (uncovered && mUncoveredHeads != null && mUncoveredHeads.Length > 0)
                return gender == Human.Gender.Female ? mUncoveredFemaleHeads[index] : mUncoveredHeads[index];

            if (mHeads != null && mHeads.Length > 0)
                return gender == Human.Gender.Female ? mFemaleHeads[index] : mHeads[index];

            return null;
		}

		/// <summary>
		/// With an exterior prefab, every renderer material is cloned and its emission takes the
		/// specialization color, and exterior names get their own table. Without one, as for bots,
		/// the regular prefab is used with no recoloring or physics change.
		/// </summary>
		public GameObject createModelExterior(ObjectList<Material> newMaterials)
		{
			GameObject model = null;
			if (mModelExterior != null)
			{
				model = UnityEngine.Object.Instantiate<GameObject>(mModelExterior);

				if (hasFlag(Specialization.FlagHuman))
				{
					addHumanAnimations(model, Human.Gender.Unknown, Location.Exterior);
				}

				SkinnedMeshRenderer[] renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int i = 0; i < renderers.Length; ++i)
				{
					Material material = UnityEngine.Object.Instantiate<Material>(renderers[i].sharedMaterial);
					newMaterials.add(material);
					renderers[i].material = material;
					material.SetColor(ShaderProperty.EmissionColor, mColor);
				}

				model.disablePhysics();

				// One exterior table, built with gender Unknown, serves both genders.
				if (mExteriorAnimationNames == null)
				{
					mExteriorAnimationNames = new List<string>[50];
					initAnimationNames(model, mExteriorAnimationNames, Human.Gender.Unknown);
				}
			}
			else
			{
				// Use the regular model.
				model = UnityEngine.Object.Instantiate<GameObject>(mModel);

				if (hasFlag(Specialization.FlagHuman))
				{
					addHumanAnimations(model, Human.Gender.Unknown, Location.Exterior);
				}

				// If this runs first, the shared table is built with Unknown-gender prefixes, and
				// createModel then keeps it.
				if (mAnimationNames == null)
				{
					mAnimationNames = new List<string>[50];
					initAnimationNames(model, mAnimationNames, Human.Gender.Unknown);
				}
			}
			return model;
		}

		public bool isFearless()
		{
			return hasFlag(Specialization.FlagSecurity) || hasFlag(Specialization.FlagAggressive);
		}

		public string getName(Human.Gender gender = Human.Gender.Unknown)
		{
			return gender == Human.Gender.Female ? mNameFemale : mName;
		}

		public string getNamePlural()
		{
			return mNamePlural;
		}

		/// <summary>
		/// True when any bit of flag is set, so a combined mask means "any of these".
		/// </summary>
		public bool hasFlag(int flag)
		{
			return (mFlags & flag) != 0;
		}

		public float getDefaultRatio()
		{
			return mDefaultRatio;
		}

		public Type getCharacterType()
		{
			return mCharacterType;
		}

		public Color getColor()
		{
			return mColor;
		}

		public int getValue()
		{
			return mValue;
		}

		public Tech getRequiredTech()
		{
			return mRequiredTech;
		}

        /// <summary>
        /// The path comes from the runtime type, e.g. Worker loads
        /// "Prefabs/Characters/PrefabHumanMaleWorker".
        /// </summary>
        protected GameObject loadModel()
        {
            return ResourceUtil.loadPrefab("Prefabs/Characters/PrefabHuman" + GetType().Name);
        }

        protected GameObject loadMaleModel()
        {
            return ResourceUtil.loadPrefab("Prefabs/Characters/PrefabHumanMale" + GetType().Name);
        }

        protected GameObject loadFemaleModel()
        {
            return ResourceUtil.loadPrefab("Prefabs/Characters/PrefabHumanFemale" + GetType().Name);
        }

        protected GameObject loadModelBot()
        {
            return ResourceUtil.loadPrefab("Prefabs/Characters/PrefabBot" + GetType().Name);
        }

		protected Texture2D loadIcon()
		{
			return ResourceUtil.loadIconColor("Specializations/icon_" + Util.camelCaseToLowercase(GetType().Name));
		}

		protected Texture2D loadIconBot()
		{
			return ResourceUtil.loadIconColor("Specializations/icon_bot_" + Util.camelCaseToLowercase(GetType().Name));
		}

		protected Texture2D loadIconFemale()
		{
			return ResourceUtil.loadIconColor("Specializations/icon_" + Util.camelCaseToLowercase(GetType().Name) + "_female");
		}

		/// <summary>
		/// Tries the human key first, then the bot key, e.g. Carrier tries
		/// "specialization_carrier", then "specialization_bot_carrier".
		/// </summary>
		protected string loadName()
		{
			string key = "specialization_" + GetType().Name.ToLower();
			return StringList.exists(key) ? StringList.get(key) : StringList.get("specialization_bot_" + GetType().Name.ToLower());
		}

		protected string loadNameFemale()
		{
			return StringList.get("specialization_" + GetType().Name.ToLower() + "_female");
		}

		protected string loadNamePlural()
		{
			string key = "specialization_" + GetType().Name.ToLower() + "_plural";
			return StringList.exists(key) ? StringList.get(key) : StringList.get("specialization_bot_" + GetType().Name.ToLower() + "_plural");
		}

		/// <summary>
		/// Male and Unknown both count the male array; null arrays count as 0.
		/// </summary>
		public int getHeadCount(Human.Gender gender)
		{
			return gender == Human.Gender.Female ? (mFemaleHeads != null ? mFemaleHeads.Length : 0) : (mHeads != null ? mHeads.Length : 0);
		}

		public float getSpeedFactor()
		{
			return mSpeedFactor;
		}

		/// <summary>
		/// Prefers the exterior table when it is built, then the female table when it is built,
		/// else the male table. An entry is null when no clip was found, and the male table must
		/// already exist.
		/// </summary>
		public List<string> getAnimationNames(CharacterAnimationType animationType, Location location, Human.Gender gender)
		{
			if (location == Location.Exterior && mExteriorAnimationNames != null)
			{
				return mExteriorAnimationNames[(int)animationType];
			}
			else if (gender == Human.Gender.Female && mFemaleAnimationNames != null)
			{
				return mFemaleAnimationNames[(int)animationType];
			}
			else
			{
				return mAnimationNames[(int)animationType];
			}
		}

		/// <summary>
		/// Maps the covered head's tag to ethnic colors for that gender. Returns null when there is
		/// no head or no tag matches.
		/// </summary>
		public EthnicParameters getEthnicParameters(Human.Gender gender, int headIndex)
		{
			GameObject head = getHead(gender, headIndex);
			if (head != null)
			{
				CharacterDefinitions characterDefinitions = CharacterDefinitions.getInstance();
				if (gender == Human.Gender.Female)
				{
					if (head.CompareTag("HeadWhite"))
						return characterDefinitions.WhiteFemale;
					if (head.CompareTag("HeadBlack"))
						return characterDefinitions.BlackFemale;
					if (head.CompareTag("HeadAsian"))
						return characterDefinitions.AsianFemale;
				}
				else
				{
					if (head.CompareTag("HeadWhite"))
						return characterDefinitions.WhiteMale;
					if (head.CompareTag("HeadBlack"))
						return characterDefinitions.BlackMale;
					if (head.CompareTag("HeadAsian"))
						return characterDefinitions.AsianMale;
				}
			}
			return null;
		}

		/// <summary>
		/// Concatenates the two arrays, common heads first: 3 common plus 2 specific give 5, with
		/// the specific heads at 3 and 4. common must be non-null; a null specific array adds
		/// nothing.
		/// </summary>
		private GameObject[] getHeadsArray(GameObject[] common, GameObject[] specific)
		{
			int specificLength = (specific != null ? specific.Length : 0);
			GameObject[] result = new GameObject[common.Length + specificLength];
			for (int i = 0; i < common.Length; ++i)
			{
				result[i] = common[i];
			}
			if (specific != null)
			{
				for (int i = 0; i < specific.Length; ++i)
				{
					result[i + common.Length] = specific[i];
				}
			}
			return result;
		}

		/// <summary>
		/// The uncovered arrays start with the same common heads, so an index inside the common
		/// range picks the matching head in both sets.
		/// </summary>
		protected void addHeads(SpecializationParameters specializationParameters)
		{
			CharacterDefinitions characterDefinitions = CharacterDefinitions.getInstance();
			mHeads = getHeadsArray(characterDefinitions.MaleHeads, specializationParameters.MaleHeads);
			mFemaleHeads = getHeadsArray(characterDefinitions.FemaleHeads, specializationParameters.FemaleHeads);
            mUncoveredHeads = getHeadsArray(characterDefinitions.MaleHeads, specializationParameters.UncoveredMaleHeads);
            mUncoveredFemaleHeads = getHeadsArray(characterDefinitions.FemaleHeads, specializationParameters.UncoveredFemaleHeads);
		}

		public float getIntegrityFactor()
		{
			return mIntegrityFactor;
		}
		
		/// <summary>
		/// Single-bit values, combined with | in constructors and tested with hasFlag.
		/// </summary>
		public const int FlagMiner = 1;
		public const int FlagBuilder = 2;
		public const int FlagRestorer = 4;

		public const int FlagCarrier = 16;

		public const int FlagSecurity = 32;
		public const int FlagAggressive = 64;

		public const int FlagHuman = 128;

		public const int FlagGuest = 256;
		public const int FlagFoodMaintainer = 512;

		protected BaseAi mAi = null;
		protected Texture2D mIcon = null;
        protected Texture2D mIconFemale = null;
        protected string mNamePrefix = null;
        /// <summary>
        /// Bots set only mModel; the female, exterior and tracksuit prefabs stay null for them.
        /// </summary>
        protected GameObject mModel = null;
		protected GameObject mModelFemale = null;
		protected GameObject mModelExterior = null;

		protected GameObject mModelTracksuit = null;
		protected GameObject mModelTracksuitFemale = null;

		protected GameObject[] mHeads = null;
		protected GameObject[] mFemaleHeads = null;
        protected GameObject[] mUncoveredHeads = null;
        protected GameObject[] mUncoveredFemaleHeads = null;

		protected Color mColor = Color.white;

		protected string mName = null;
		protected string mNameFemale = null;
		protected string mNamePlural = null;

		protected int mFlags = 0;
		protected float mDefaultRatio = 0.0f;
		protected Type mCharacterType = null;
		protected int mValue = 0;
        protected Tech mRequiredTech = null;
		/// <summary>
		/// Lazily built caches of 50 name lists, indexed by CharacterAnimationType and shared by
		/// all models of this specialization.
		/// </summary>
		protected List<string>[] mAnimationNames = null;
		protected List<string>[] mFemaleAnimationNames = null;
		protected List<string>[] mExteriorAnimationNames = null;

		/// <summary>
		/// Bots override these factors; humans keep 1.
		/// </summary>
		protected float mSpeedFactor = 1.0f;
        protected float mIntegrityFactor = 1.0f;
	}

	// Worker specialization.
	public class Worker : Specialization
	{
		public Worker()
		{
			mAi = HumanAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");

			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");

			mFlags = Specialization.FlagMiner | Specialization.FlagHuman;
			// The default ratios of Worker, Biologist, Engineer and Medic are 0.4, 0.3, 0.2 and
			// 0.1.
			mDefaultRatio = 0.4f;
			mCharacterType = typeof(Colonist);
			mColor = CharacterDefinitions.getInstance().Worker.MainColor;
			addHeads(CharacterDefinitions.getInstance().Worker);
        }
	}

	// Biologist specialization.
	public class Biologist : Specialization
	{
		public Biologist()
		{
			mAi = HumanAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mDefaultRatio = 0.3f;
			mCharacterType = typeof(Colonist);
			mColor = CharacterDefinitions.getInstance().Biologist.MainColor;
            addHeads(CharacterDefinitions.getInstance().Biologist);

			mFlags = Specialization.FlagFoodMaintainer | Specialization.FlagHuman;
        }
	}

	// Engineer specialization.
	public class Engineer : Specialization
	{
		public Engineer()
		{
			mAi = HumanAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mFlags = Specialization.FlagBuilder | Specialization.FlagRestorer | Specialization.FlagHuman;
			mDefaultRatio = 0.2f;
			mCharacterType = typeof(Colonist);
			mColor = CharacterDefinitions.getInstance().Engineer.MainColor;
            addHeads(CharacterDefinitions.getInstance().Engineer);
        }
	}

	// Medic specialization.
	public class Medic : Specialization
	{
		public Medic()
		{
			mAi = HumanAi.getInstance();
			mIcon = loadIcon();
			mIconFemale = loadIconFemale();
			mModel = loadMaleModel();
			mModelFemale = loadFemaleModel();
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mFlags = Specialization.FlagRestorer | Specialization.FlagHuman;
			mDefaultRatio = 0.1f;
			mCharacterType = typeof(Colonist);
			mColor = CharacterDefinitions.getInstance().Medic.MainColor;
            addHeads(CharacterDefinitions.getInstance().Medic);
        }
	}

	// Intruder specialization.
	public class Intruder : Specialization
	{
		/// <summary>
		/// Sets no female icon, so getIconFemale returns mIcon, and sets no default ratio, which
		/// leaves 0.
		/// </summary>
		public Intruder()
		{
			mAi = IntruderAi.getInstance();
			mIcon = loadIcon();
			mModel = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabHumanMaleVisitor");
			mModelFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabHumanFemaleVisitor");
			mModelExterior = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabAstronaut");
			mModelTracksuit = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabMaleTracksuit");
			mModelTracksuitFemale = ResourceUtil.loadPrefab("Prefabs/Characters/PrefabFemaleTracksuit");
			mCharacterType = typeof(Guest);
			// mFlags starts at 0, so |= here gives the same result as assigning.
			mFlags |= Specialization.FlagAggressive | Specialization.FlagHuman | Specialization.FlagGuest;
			mColor = CharacterDefinitions.getInstance().Guest.MainColor;
            addHeads(CharacterDefinitions.getInstance().Guest);
        }
    }
}
