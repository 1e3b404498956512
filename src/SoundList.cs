using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Contains a list of sounds which can very easily accessed and modified using the trigger attached
	/// </summary>
	public class SoundList : MonoBehaviour
	{
		#region Constants

		/// <summary>
		/// Lower means more important, as in Unity. Music, UI and ambient sounds sit at 0, module
		/// actions at 140 and module ambient loops at 150. Components are fixed at 149, between the
		/// two module values.
		/// </summary>
		public const int MusicPriority = 0;
		public const int UiPriority = 0;
		public const int AmbientPriority = 0;
		public const int ModulePriority = 140;
		public const int ModuleAmbientPriority = 150;

		#endregion

		#region Public Members

		/// <summary>
		/// Every constructed SoundList becomes the instance, so the most recently created one
		/// replaces any earlier one.
		/// </summary>
		public SoundList()
		{
			mInstance = this;
		}
		
		/// <summary>
		/// Warns for each listed sound that has no clips. Definitions not listed here are not
		/// checked.
		/// </summary>
		public void check()
		{
			this.AirlockOpen.check("AirlockOpen");
			this.AirlockClose.check("AirlockClose");
			this.HumanExteriorFemaleDeath.check("HumanExteriorFemaleDeath");
			this.HumanExteriorMaleDeath.check("HumanExteriorMaleDeath");
			this.HumanInteriorFemaleDeath.check("HumanInteriorFemaleDeath");
			this.HumanInteriorMaleDeath.check("HumanInteriorMaleDeath");
			this.CharacterFire.check("CharacterFire");
			this.CharacterPunch.check("CharacterPunch");
			this.MeteorHit.check("MeteorHit");
			this.Thunder.check("Thunder");
		}

		/// <summary>
		/// Loads the prefab only when no instance has been constructed yet. After that the same
		/// instance is returned.
		/// </summary>
		public static SoundList getInstance()
		{
			if(mInstance == null)
			{
				mInstance = ResourceUtil.loadPrefab("Prefabs/Misc/PrefabSoundList").GetComponent<SoundList>();
			}

			return mInstance;
		}

		#endregion
		
		#region Public Fields
		/// <summary>
		/// Linear scan in array order. An entry matches when its Module name appears anywhere in
		/// the class name of the module type and its action is equal. A name contained in a longer
		/// name therefore matches that type too. The first match wins, so list more specific
		/// entries first. Returns null when nothing matches.
		/// </summary>
		public ModuleSoundDefinition getModuleSound(ModuleType moduleType, ModuleAction action)
		{
			var modules = this.Modules;
			
			for(int i = 0, c = modules.Length; i < c; ++i)
			{
				string name = modules[i].Module.ToString();
				
				if(moduleType.GetType().Name.Contains(name) && modules[i].ModuleAction == action)
				{
					return modules[i];
				}
			}

			return null;
		}
		
		/// <summary>
		/// Same substring rule as getModuleSound, without an action. Returns null when no entry
		/// matches.
		/// </summary>
		public ComponentSoundDefinition getComponentSound(ComponentType componentType)
		{
			var components = this.Components;
			
			for(int i = 0, c = components.Length; i < c; ++i)
			{
				string name = components[i].Component.ToString();
				
				if(componentType.GetType().Name.Contains(name))
				{
					return components[i];
				}
			}
			
			return null;
		}
		/// <summary>
		/// Sound played when clicking a button that has further info
		/// </summary>
		[Header("UI Sounds")]
		public BasicSoundDefinition ButtonClickInfo;

		/// <summary>
		/// Sound played when clicking a button that can't be pressed
		/// </summary>
		public BasicSoundDefinition ButtonClickWrong;

		/// <summary>
		/// Sound played when clicking a button that toggles something
		/// </summary>
		public BasicSoundDefinition ButtonClickToggle;

		/// <summary>
		/// Sound played when producing a message
		/// </summary>
		public BasicSoundDefinition Message;

		/// <summary>
		/// Sound played when producing a message with highest priority
		/// </summary>
		public BasicSoundDefinition MessageAlert;

		/// <summary>
		/// Sound played when producing a message about power generation being disabled
		/// </summary>
		public BasicSoundDefinition MessagePowerDown;

		/// <summary>
		/// Sound played when transparent roofs are switched on
		/// </summary>
		public BasicSoundDefinition RoofsOn;

		/// <summary>
		/// Sound played when transparent roofs are switched off
		/// </summary>
		public BasicSoundDefinition RoofsOff;

		/// <summary>
		/// Sound played when any power/water grid is enabled
		/// </summary>
		public BasicSoundDefinition GridEnable;

		/// <summary>
		/// Sound played when any power/water grid is disabled
		/// </summary>
		public BasicSoundDefinition GridDisable;

		/// <summary>
		/// Sound for the red alert
		/// </summary>
		public BasicSoundDefinition RedAlert;

		/// <summary>
		/// Sound played when recycling a structure
		/// </summary>
		[Header("In game Sounds")]
		public GameSoundDefinition ConstructionRecycle;

		/// <summary>
		/// Sound played when a structure gets disabled
		/// </summary>
		public GameSoundDefinition ConstructionDisable;

		/// <summary>
		/// Sound played when a structure gets enabled
		/// </summary>
		public GameSoundDefinition ConstructionEnable;

		/// <summary>
		/// Sound played when a structure gets locked
		/// </summary>
		public GameSoundDefinition ConstructionLock;

		/// <summary>
		/// Sound played when a structure gets unlocked
		/// </summary>
		public GameSoundDefinition ConstructionUnlock;

		/// <summary>
		/// Sound played when a structure gets selected
		/// </summary>
		public GameSoundDefinition ConstructionSelect;

		/// <summary>
		/// Sound played when a shuttle's door is open or closed
		/// </summary>
		public GameSoundDefinition ShipDoor;

		/// <summary>
		/// Sound played when a shuttle lands
		/// </summary>
		public GameSoundDefinition ShipEngineLanding;

		/// <summary>
		/// Sound played when a shuttle takes off
		/// </summary>
		public GameSoundDefinition ShipEngineTakeOff;

		/// <summary>
		/// Sound played when a shuttle activates maneuvering jets (air releases)
		/// </summary>
		public GameSoundDefinition ShipAirRelease;

		/// <summary>
		/// Sound played when a shuttle is idle
		/// </summary>
		public GameSoundDefinition ShipIdle;

		/// <summary>
		/// Sound played when human throws a punch
		/// </summary>
		public GameSoundDefinition CharacterPunch;
		
		/// <summary>
		/// Sound played when human uses an axe or an extinguisher
		/// </summary>
		public GameSoundDefinition CharacterFire;

		/// <summary>
		/// Sound played when a male visitor flees in panic
		/// </summary>
		public GameSoundDefinition CharacterFleeMale;
		
		/// <summary>
		/// Sound played when a female visitor flees in panic
		/// </summary>
		public GameSoundDefinition CharacterFleeFemale;

		/// <summary>
		/// Sound played when an inside adult male dies
		/// </summary>
		public GameSoundDefinition HumanInteriorMaleDeath;

		/// <summary>
		/// Sound played when an inside adult female dies
		/// </summary>
		public GameSoundDefinition HumanInteriorFemaleDeath;

		/// <summary>
		/// Sound played when an outside adult male dies
		/// </summary>
		public GameSoundDefinition HumanExteriorMaleDeath;

		/// <summary>
		/// Sound played when an outside adult female dies
		/// </summary>
		public GameSoundDefinition HumanExteriorFemaleDeath;

		/// <summary>
		/// Sound played when a structure is being constructed
		/// </summary>
		public GameSoundDefinition ConstructionProcess;

		/// <summary>
		/// Sound played when a structure is put to the world
		/// </summary>
		public GameSoundDefinition ConstructionPlace;

		/// <summary>
		/// Sound played when a structure is connected to the physical network (power grid, water grid, road network etc.)
		/// </summary>
		public GameSoundDefinition ConnectionPlace;

		/// <summary>
		/// Sound played when a component is connected to its place (for example, a wind turbine is placed on its mast)
		/// </summary>
		public GameSoundDefinition ComponentPlace;

		/// <summary>
		/// Sound played when an exterior airlock is opened
		/// </summary>
		public GameSoundDefinition AirlockOpen;

		/// <summary>
		/// Sound played when an exterior airlock is closed
		/// </summary>
		public GameSoundDefinition AirlockClose;

		/// <summary>
		/// Sound played when repairing
		/// </summary>
		public GameSoundDefinition ConstructionRepair;

		/// <summary>
		/// Sound played at electrocution
		/// </summary>
		public GameSoundDefinition Sparks;

		/// <summary>
		/// Sound played when landing/taking off and when activating laser
		/// </summary>
		public GameSoundDefinition Laser;

		/// <summary>
		/// Searched by getModuleSound and getComponentSound; array order decides which entry wins
		/// when several names match.
		/// </summary>
		[Header("Structures")]
		public ModuleSoundDefinition[] Modules;
		public ComponentSoundDefinition[] Components;

		[Header("Environment")]

		/// <summary>
		/// Global ambient sound that changes
		/// </summary>
		public AmbientSoundDefinition Ambient;

		/// <summary>
		/// Weather ambient loops. Like every AmbientSoundDefinition, they use AmbientPriority (0).
		/// </summary>
		public AmbientSoundDefinition AmbientSansdtorm;
		public AmbientSoundDefinition AmbientSolarFlare;
		public AmbientSoundDefinition AmbientRain;
		public AmbientSoundDefinition AmbientRainHeavy;
		
		/// <summary>
		/// Sound for the meteor when it's flying through the atmosphere
		/// </summary>
		public MeteorSoundDefinition MeteorFly;

		/// <summary>
		/// Meteor impact
		/// </summary>
		public MeteorSoundDefinition MeteorHit;

		/// <summary>
		/// Thunder impact
		/// </summary>
		public MeteorSoundDefinition Thunder;

		/// <summary>
		/// Thunder without impact
		/// </summary>
		public MeteorSoundDefinition ThunderAbsorved;

		/// <summary>
		/// The music that is played in game
		/// </summary>
		[Header("Music")]
		public MusicDefinition Game;

		/// <summary>
		/// Alarm (played with red alert)
		/// </summary>
		public MusicDefinition Tension;

		#endregion

		#region Private Fields
		/// <summary>
		/// Set by the constructor or by getInstance.
		/// </summary>
		private static SoundList mInstance = null;
		#endregion
	}
}
