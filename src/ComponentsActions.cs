/*
 * Sets up the fixed data for furniture, machines, consoles and storage components. Each
 * constructor fills inherited ComponentType fields such as construction cost, icon, per-indicator
 * recovery times, usage and transition animations, resource consumption and production, power or
 * water generation, flags and placement radius, and also calls initStrings. The types share no
 * state with each other; each instance holds only its own copies of those inherited fields.
 * ComponentTypeList then builds one instance of each listed type in a fixed order, after first
 * removing any scene object named ComponentTypes.
 */
using System;
using System.Collections.Generic;

namespace Planetbase
{
	public class Bed : ComponentType
	{
		public Bed()
		{
			// Each constructor starts from a new, empty ResourceAmounts, so cost entries are never
			// shared between component types; the single add makes one Bioplastic the whole build
			// cost.
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			// The array is sized by CharacterIndicator.Count and indexed by casting the enum, so
			// every indicator not set below keeps the C# default of 0.0f; here only Sleep (225)
			// and Morale (480) get values.
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Sleep] = 225.0f;
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 480.0f;
			
			// Of the two indicators given times, Sleep is the one named primary; Bunk sets Sleep
			// alone, at 300, so the two beds differ in both the Sleep value and the extra Morale
			// entry.
			mPrimaryStatusRecovery = CharacterIndicator.Sleep;
			// CharacterProp.Count fills both prop arguments, as in every addUsageAnimation call in
			// this file.
			addUsageAnimation(CharacterAnimationType.Sleep, CharacterProp.Count, CharacterProp.Count);
			mTransitionInAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.LieDownSleep, 1.0f) };
			mTransitionOutAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.WakeupBed, 1.0f) };
			
			// The flags are a raw integer here, while Tree, Armory and MedicalCabinet also use
			// named constants such as ComponentType.FlagTree, so any edit has to match how
			// ComponentType reads mFlags.
			mFlags = 33554690;
			
			mRadius = 1.3f;
			
			mWallSeparation = 1.15f;
			
			initStrings();
		}
	}
	
	public class SickBayBed : ComponentType
	{
		/// <summary>
		/// Unlike Bed, this constructor never assigns mStatusRecoveryTimes or
		/// mPrimaryStatusRecovery.
		/// </summary>
		public SickBayBed()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			addUsageAnimation(CharacterAnimationType.LieDown, CharacterProp.Count, CharacterProp.Count);
			mTransitionInAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.LieDownIn, 1.0f) };
			mTransitionOutAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.LieDownOut, 1.0f) };

			mFlags = 33554752;

			// initStrings runs here before mRadius, mWallSeparation and the selection bounds are
			// set; every other constructor in this file sets those values first.
			initStrings();
			
			mRadius = 1.3f;
			
			mWallSeparation = 1.15f;
			
			// Unity's Bounds takes a center and a size, so the box is centered 0.3 above the
			// origin and spans 2 by 0.5 by 1.25; vertically it runs from 0.3 - 0.25 = 0.05 to 0.3
			// + 0.25 = 0.55.
			mOverrideSelectionBounds = new UnityEngine.Bounds(new UnityEngine.Vector3(0.0f, 0.3f, 0.0f), new UnityEngine.Vector3(2.0f, 0.5f, 1.25f));
		}
	}
	
	public class Bunk : ComponentType
	{
		public Bunk()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Sleep] = 300.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Sleep;
			addUsageAnimation(CharacterAnimationType.Sleep, CharacterProp.Count, CharacterProp.Count);
			// Unlike Bed, both transition arrays hold two animations each, given in matching order
			// (LieDownSleep with WakeupBed, ClimbBunk with WakeupBunk).
			mTransitionInAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.LieDownSleep, 1.0f), new CharacterAnimation(CharacterAnimationType.ClimbBunk, 1.0f) };
			mTransitionOutAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.WakeupBed, 1.0f), new CharacterAnimation(CharacterAnimationType.WakeupBunk, 1.0f) };
			
			// This is the only constructor in this file that sets mMaxUsers.
			mMaxUsers = 2;
			mRadius = 1.45f;
			mWallSeparation = 1.1f;
			
			mFlags = 33554818;
			
			initStrings();
		}
	}
	
	public class DrinkingFountain : ComponentType
	{
		public DrinkingFountain()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			// Hydration gets 20, far below the 60 to 480 used for every other indicator time in
			// this file.
			mStatusRecoveryTimes[(int)CharacterIndicator.Hydration] = 20.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Hydration;
			
			// The only water value set in this file, and it is negative.
			mWaterGeneration = -250;
			
			addUsageAnimation(CharacterAnimationType.UseFountain, CharacterProp.Count, CharacterProp.Count);
			
			mFlags = 67112992;
			
			mRadius = 0.5f;
			
			initStrings();
		}
	}
	
	public class Bench : ComponentType
	{
		public Bench()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.SitIdle, CharacterProp.Count, CharacterProp.Count);
			mTransitionInAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.Sit, 1.0f) };
			mTransitionOutAnimations = new CharacterAnimation[]{ new CharacterAnimation(CharacterAnimationType.StandUp, 1.0f) };
			
			// Usage limits differ by type: Bench, VideoScreen and Treadmill allow 60 with a
			// cooldown of 120, 120 and 240, ExerciseBar 30 with 120, and Tree and DecorativePlant
			// 10 with 120.
			mMaxUsageTime = 60.0f;
			mUsageCooldown = 120.0f;
			
			mFlags = 2097168;
			
			mRadius = 0.75f;
			
			initStrings();
		}
	}
	
	public class VideoScreen : ComponentType
	{
		public VideoScreen()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.Watch, CharacterProp.Count, CharacterProp.Count);
			
			mMaxUsageTime = 60.0f;
			mUsageCooldown = 120.0f;
			
			mFlags = 65808;
			
			mRadius = 1.25f;
			
			initStrings();
		}
	}
	
	public class Treadmill : ComponentType
	{
		public Treadmill()
		{
			mConstructionCosts = new ResourceAmounts();
			// These costs come from the static ResourceTypeList instance fields rather than
			// TypeList find<>; two add calls give a two-entry cost of one Bioplastic and one
			// Metal.
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance	, 1);
			mConstructionCosts.add(ResourceTypeList.MetalInstance		, 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.Run, CharacterProp.Count, CharacterProp.Count);
			
			mMaxUsageTime = 60.0f;
			mUsageCooldown = 240.0f;
			
			mFlags = 35651600;
			
			mRadius = 1.0f;
			
			initStrings();
		}
	}
	
	public class ExerciseBar : ComponentType
	{
		public ExerciseBar()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.MetalInstance, 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.Pull, CharacterProp.Count, CharacterProp.Count);
			
			mMaxUsageTime = 30.0f;
			mUsageCooldown = 120.0f;
			
			mFlags = 35651600;
			
			mRadius = 0.75f;
			
			initStrings();
		}
	}
	
	public class MetalProcessor : ComponentType
	{
		public MetalProcessor()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			
			mIcon = loadIcon();
			
			// Consumption is built as a plain list of types while output goes through
			// addResourceProduction: Ore in, Metal out, with a production period of 120 and an
			// embedded resource count of 3.
			mResourceConsumption = new List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Ore>());
			addResourceProduction<Metal>(ResourceSubtype.None);
			
			mEmbeddedResourceCount = 3;
			mResourceProductionPeriod = 120.0f;
			
			// Negative power value; BotAutoRepair and BotWorkshop use -3000 and the three
			// workshops and foundry -500.
			mPowerGeneration = -1000;
			
			mFlags = 1572904;
			
			// The operator specialization is looked up by type; MetalProcessor and
			// BioplasticProcessor use Worker, while the workshops and foundry use Engineer.
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Worker>();
			addUsageAnimation(CharacterAnimationType.WorkStanding, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public class BioplasticProcessor : ComponentType
	{
		public BioplasticProcessor()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			
			mIcon = loadIcon();
			
			mResourceConsumption = new List<ResourceType>();
			// Same layout as MetalProcessor except Starch in, Bioplastic out, and a production
			// period of 100 instead of 120.
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Starch>());
			addResourceProduction<Bioplastic>(ResourceSubtype.None);
			
			mEmbeddedResourceCount = 3;
			mResourceProductionPeriod = 100.0f;
			
			mPowerGeneration = -1000;
			
			mFlags = 1572904;
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Worker>();
			addUsageAnimation(CharacterAnimationType.WorkStanding, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public class BotAutoRepair : ComponentType
	{
		public BotAutoRepair()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Semiconductors>(), 2);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			// Only Condition gets a recovery time, and it is the primary indicator; no radius is
			// set, so mRadius keeps its inherited value.
			mStatusRecoveryTimes[(int)CharacterIndicator.Condition] = 60.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Condition;
			addUsageAnimation(CharacterAnimationType.BeingRepaired, CharacterProp.Count, CharacterProp.Count);
			
			mPowerGeneration = -3000;
			
			mFlags = 8388612;
			
			initStrings();
		}
	}
	
	public class BotWorkshop : ComponentType
	{
		public BotWorkshop()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 2);
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			// Consumption goes through the addResourceConsumption helper instead of building
			// mResourceConsumption by hand as the other producers here do.
			addResourceConsumption<Metal>();
			addResourceConsumption<Bioplastic>();
			addResourceConsumption<Semiconductors>();
			
			// Output is bots rather than resources, three types registered in order, with the
			// longest production period in this file, 420.
			addBotProduction<Carrier>();
			addBotProduction<Constructor>();
			addBotProduction<Driller>();
			
			mEmbeddedResourceCount = 3;
			
			mPowerGeneration = -3000;
			
			mResourceProductionPeriod = 420.0f;
			
			mFlags = 131112;
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Engineer>();
			addUsageAnimation(CharacterAnimationType.WorkBotWorkshop, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public class SparesWorkshop : ComponentType
	{
		public SparesWorkshop()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			
			mIcon = loadIcon();
			
			mResourceConsumption = new List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Metal>());
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>());
			addResourceProduction<Spares>(ResourceSubtype.None);
			addResourceProduction<Spares>(ResourceSubtype.None);
			
			mEmbeddedResourceCount = 2;
			mPowerGeneration = -500;
			
			mResourceProductionPeriod = 120.0f;
			
			mFlags = 9437224;
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Engineer>();
			addUsageAnimation(CharacterAnimationType.WorkStanding, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public class ArmsWorkshop : ComponentType
	{
		public ArmsWorkshop()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			
			mIcon = loadIcon();
			
			mResourceConsumption = new List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Metal>());
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>());
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Semiconductors>());
			// Three inputs give Gun output; Armory below is the component that lists Gun as a
			// stored resource.
			addResourceProduction<Gun>(ResourceSubtype.None);
			
			mEmbeddedResourceCount = 3;
			mPowerGeneration = -500;
			
			mResourceProductionPeriod = 300.0f;
			
			mFlags = 9437224;
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Engineer>();
			addUsageAnimation(CharacterAnimationType.WorkStanding, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public class SemiconductorFoundry : ComponentType
	{
		public SemiconductorFoundry()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 1);
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			
			mIcon = loadIcon();
			
			mResourceConsumption = new List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Metal>());
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>());
			addResourceProduction<Semiconductors>(ResourceSubtype.None);

			mEmbeddedResourceCount = 2;
			mPowerGeneration = -500;
			
			mResourceProductionPeriod = 300.0f;
			
			mFlags = 1048616;
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Engineer>();
			addUsageAnimation(CharacterAnimationType.WorkStanding, CharacterProp.Count, CharacterProp.Count);
			
			initStrings();
		}
	}
	
	public abstract class Tree : ComponentType
	{
		public Tree()
		{
			// No add call follows, so trees have an empty construction cost.
			mConstructionCosts = new ResourceAmounts();
			
			mIcon = loadIcon();
			
			// The only oxygen value set in this file, and positive, unlike the negative power and
			// water values of other types.
			mOxygenGeneration = 2;
			mFlags =
				ComponentType.FlagTree;
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.Idle, CharacterProp.Count, CharacterProp.Count);
			
			mMaxUsageTime = 10.0f;
			mUsageCooldown = 120.0f;
			
			mFlags = 32784;
			
			mRadius = 0.875f;
			
			// A second usage animation, Watch, is added after Idle, so trees register two usage
			// animations where DecorativePlant registers only Idle.
			addUsageAnimation(CharacterAnimationType.Watch, CharacterProp.Count, CharacterProp.Count);

			initStrings();
		}
		
		/// <summary>
		/// Passes the component's own name into the looking_at string, while the passive form below
		/// passes the user's name instead.
		/// </summary>
		public override string getUsageDescription()
		{
			return StringList.get("looking_at", getName());
		}

		public override string getPassiveUsageDescription(string user)
		{
			return StringList.get("being_looked_at", user);
		}
	}
	
	/// <summary>
	/// Neither subclass adds members, so both get Tree's constructor and overrides and differ only
	/// by their type.
	/// </summary>
	public class PineTree : Tree {}
	public class OakTree : Tree {}
	
	public class SecurityConsole : ComponentType
	{
		public SecurityConsole()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.MetalInstance		, 1);
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance	, 1);
			
			mIcon = loadIcon();
			addUsageAnimation(CharacterAnimationType.WorkSeated, CharacterProp.Count, CharacterProp.Count);
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Guard>();
			
			mFlags = 264;
			
			// The only constructor in this file that sets mSurveyedConstructionCount.
			mSurveyedConstructionCount = 20;
			
			initStrings();
		}
	}
	
	public class RadioConsole : ComponentType
	{
		public RadioConsole()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.MetalInstance		, 1);
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance	, 1);
			
			mIcon = loadIcon();
			
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Worker>();
			addUsageAnimation(CharacterAnimationType.WorkSeated, CharacterProp.Count, CharacterProp.Count);
			
			// Type.Name gives the simple class name without namespace, so the stored string is
			// "ModuleTypeRadioAntenna"; renaming that class changes the value.
			mOperatedModuleType = typeof(ModuleTypeRadioAntenna).Name;
			
			mFlags = 264;
			
			initStrings();
		}
	}
	
	public class TelescopeConsole : ComponentType
	{
		public TelescopeConsole()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.MetalInstance		, 1);
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance	, 1);
			
			mIcon = loadIcon();
			addUsageAnimation(CharacterAnimationType.WorkSeated, CharacterProp.Count, CharacterProp.Count);
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Engineer>();
			
			// Stored the same way as in RadioConsole, giving "ModuleTypeTelescope".
			mOperatedModuleType = typeof(ModuleTypeTelescope).Name;
			
			mFlags = 134217992;
			
			initStrings();
		}
	}
	
	public class Armory : ComponentType
	{
		public Armory()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.MetalInstance,  1);
			
			mIcon = loadIcon();
			
			// Ten is paired with a single stored type, Gun; MedicalCabinet uses 4 with
			// MedicalSupplies.
			mEmbeddedResourceCount = 10;
			mStoredResources = new List<ResourceType>();
			mStoredResources.Add(TypeList<ResourceType, ResourceTypeList>.find<Gun>());
			
			mFlags =
				ComponentType.FlagWallComponent;
			
			initStrings();
		}
	}
	
	public class MedicalCabinet : ComponentType
	{
		public MedicalCabinet()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance, 1);
			
			mIcon = loadIcon();
			
			mEmbeddedResourceCount = 4;
			mStoredResources = new List<ResourceType>();
			mStoredResources.Add(TypeList<ResourceType, ResourceTypeList>.find<MedicalSupplies>());
			
			mFlags =
				ComponentType.FlagWallComponent;
			
			mWallSeparation = 0.9f;
			mRadius = 0.8f;
			
			initStrings();
		}
	}
	
	public class DecorativePlant : ComponentType
	{
		/// <summary>
		/// Same morale time, usage time and cooldown as Tree, but it costs one Bioplastic, sets no
		/// oxygen and registers only the Idle animation.
		/// </summary>
		public DecorativePlant()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance, 1);
			
			mIcon = loadIcon();
			
			mStatusRecoveryTimes = new float[(int)CharacterIndicator.Count];
			mStatusRecoveryTimes[(int)CharacterIndicator.Morale] = 360.0f;
			
			mPrimaryStatusRecovery = CharacterIndicator.Morale;
			addUsageAnimation(CharacterAnimationType.Idle, CharacterProp.Count, CharacterProp.Count);
			
			mMaxUsageTime = 10.0f;
			mUsageCooldown = 120.0f;
			
			mFlags = 16;
			
			mRadius = 0.5f;

			initStrings();
		}
		
		public override string getUsageDescription()
		{
			return StringList.get("looking_at", getName());
		}
		
		public override string getPassiveUsageDescription(string user)
		{
			return StringList.get("being_looked_at", user);
		}
	}
	
	public class ComponentTypeList : TypeList<ComponentType, ComponentTypeList>
	{
		public ComponentTypeList()
		{
			// GameObject.Find returns null when no active object has that name, so the check skips
			// Destroy in that case; Unity's Destroy takes effect at the end of the current frame
			// rather than at once.
			var scalingGameObject = UnityEngine.GameObject.Find("ComponentTypes");
			if(scalingGameObject != null)
				UnityEngine.GameObject.Destroy(scalingGameObject);
			
			// Adds 44 instances, one per listed type, in this order; the abstract Tree is not
			// listed, only its subclasses PineTree and OakTree.
			add(new MaizePad());
			add(new WheatPad());
			add(new RicePad());
			add(new PeaPad());
			add(new PotatoPad());
			add(new OnionPad());
			add(new LettucePad());
			add(new TomatoPad());
			add(new MushroomPad());
			add(new RadishPad());
			add(new MedicinalPad());
			add(new GmTomatoPad());
			add(new GmOnionPad());
			add(new Bed());
			add(new SickBayBed());
			add(new Bunk());
			add(new Bench());
			add(new VideoScreen());
			add(new Treadmill());
			add(new ExerciseBar());
			add(new DrinkingFountain());
			add(new Workbench());
			add(new TissueSynthesizer());
			add(new MetalProcessor());
			add(new BioplasticProcessor());
			add(new MealMaker());
			add(new Table());
			add(new TableSmall());
			add(new BarTable());
			add(new BarTableNoChairs());
			add(new DrinksMachine());
			add(new BotAutoRepair());
			add(new BotWorkshop());
			add(new SparesWorkshop());
			add(new ArmsWorkshop());
			add(new SemiconductorFoundry());
			add(new DecorativePlant());
			add(new PineTree());
			add(new OakTree());
			add(new SecurityConsole());
			add(new RadioConsole());
			add(new TelescopeConsole());
			add(new Armory());
			add(new MedicalCabinet());
		}
	}
}
