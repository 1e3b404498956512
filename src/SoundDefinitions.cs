/*
 * Describes the sounds the game can play as serializable definitions: the clips, a volume, and
 * virtual getters for priority, 3D mode, mixer group, rolloff and distance range. The base class
 * returns 2D defaults with priority 0, no mixer group and a 1 to 500 range, and each subclass
 * overrides only what differs, reading priorities from SoundList constants and mixer groups from
 * the MixerGroups singleton. Game, module and component definitions are 3D and expose rolloff and
 * distances as editable fields, while ambient, UI and music definitions stay 2D.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Planetbase
{
	[Serializable]
	public class SoundDefinition
	{
		#region Public Members
		/// <summary>
		/// Shared instance with no clips set and all base defaults; getName on it returns
		/// "Unknown".
		/// </summary>
		public static readonly SoundDefinition NoSound = new SoundDefinition();

		public virtual int getPriority()
		{
			return 0;
		}

		public virtual bool is3D()
		{
			return false;
		}
		
		/// <summary>
		/// Every subclass except AmbientSoundDefinition replaces this null with a group from
		/// MixerGroups.
		/// </summary>
		public virtual AudioMixerGroup getMixerGroup()
		{
			return null;
		}
		
		public virtual AudioRolloffMode getRolloffMode()
		{
			return AudioRolloffMode.Logarithmic;
		}

		public virtual float getMinDistance()
		{
			return 1f;
		}

		public virtual float getMaxDistance()
		{
			return 500f;
		}

		public void setLastPlayedClip(int lastPlayedClip)
		{
			this.mLastPlayedClip = lastPlayedClip;
		}

		public int getLastPlayedClip()
		{
			return mLastPlayedClip;
		}
		
		/// <summary>
		/// Prefers the single Clip name, then falls back to the first alternative clip. It returns
		/// "Unknown" when neither exists, for example with Clip null and AlternativeClips empty.
		/// </summary>
		public string getName()
		{
			if(Clip != null)
			{
				return Clip.name;
			}
			else if(AlternativeClips != null && AlternativeClips.Length > 0)
			{
				return AlternativeClips[0].name;
			}

			return "Unknown";
		}

		/// <summary>
		/// Logs a warning when a definition has neither a Clip nor any alternative clips, using the
		/// caller-supplied name rather than getName. It does not stop execution.
		/// </summary>
		public void check(string name)
		{
			if(Clip == null && AlternativeClips.Length == 0)
			{
				Debug.LogWarning("Sound " + name +  " has no clips!");
			}
		}
		#endregion

		#region Public Fields
		
		/// <summary>
		/// A clip to play when this action happens
		/// </summary>
		[Tooltip("A clip to play when this action happens")]
		public AudioClip Clip;
		
		/// <summary>
		/// Play one of these clips at random
		/// </summary>
		[Tooltip("Play one of these clips at random")]
		public AudioClip[] AlternativeClips;

		/// <summary>
		/// Volume for this action
		/// </summary>
		[Range(0f, 1f)]
		public float Volume = 1f;

		#endregion

		#region Private Fields

		/// <summary>
		/// Holds -1 until setLastPlayedClip is called, which stores the given index without any
		/// range check.
		/// </summary>
		private int mLastPlayedClip = -1;
		
		#endregion
	}

	[Serializable]
	public class GameSoundDefinition : SoundDefinition
	{
		#region Public Members
		public override int getPriority()
		{
			return Priority;
		}

		public override bool is3D()
		{
			return true;
		}

		public override AudioMixerGroup getMixerGroup()
		{
			return MixerGroups.getInstance().Game;
		}

		public override AudioRolloffMode getRolloffMode()
		{
			return RolloffMode;
		}

		public override float getMinDistance()
		{
			return MinDistance;
		}

		public override float getMaxDistance()
		{
			return MaxDistance;
		}

		#endregion

		#region Public Fields

		[Range(0f, 0.1f)]
		public float RandomVolume;

		[Range(0f, 0.4f)]
		public float RandomPitch;

		public AudioRolloffMode RolloffMode = AudioRolloffMode.Logarithmic;

		[Range(0f, 200f)]
		public float MinDistance = 1f;

		[Range(0f, 1000f)]
		public float MaxDistance = 500f;

		/// <summary>
		/// Unlike the other definitions, game sounds take their priority from this field, limited
		/// to 1..255 in the Inspector.
		/// </summary>
		[Range(1f, 255f)]
		[Tooltip("1 = Highest, 255 = Lowest")]
		public int Priority = 100;

		#endregion
	}
	
	[Serializable]
	public class ModuleSoundDefinition : SoundDefinition
	{
		#region Public Members

		/// <summary>
		/// Ambient module actions return ModuleAmbientPriority (150) and every other action returns
		/// ModulePriority (140). An ambient module sound therefore gets the larger number, which
		/// the Priority tooltip treats as lower.
		/// </summary>
		public override int getPriority()
		{
			if(ModuleAction != ModuleAction.Ambient)
			{
				return SoundList.ModulePriority;
			}
			else
			{
				return SoundList.ModuleAmbientPriority;
			}
		}
		
		public override bool is3D()
		{
			return true;
		}
		
		public override AudioMixerGroup getMixerGroup()
		{
			return MixerGroups.getInstance().Game;
		}
		
		public override AudioRolloffMode getRolloffMode()
		{
			return RolloffMode;
		}
		
		public override float getMinDistance()
		{
			return MinDistance;
		}
		
		public override float getMaxDistance()
		{
			return MaxDistance;
		}
		#endregion

		#region Public Fields

		public ModuleName Module;
		public ModuleAction ModuleAction;

		public AudioRolloffMode RolloffMode = AudioRolloffMode.Logarithmic;
		
		[Range(0f, 100f)]
		public float MinDistance = 1f;

		[Range(0f, 500f)]
		public float MaxDistance = 500f;

		#endregion
	}
	
	[Serializable]
	public class ComponentSoundDefinition : SoundDefinition
	{
		#region Public Members

		/// <summary>
		/// Fixed at 149, between ModulePriority (140) and ModuleAmbientPriority (150); component
		/// definitions have no priority field of their own.
		/// </summary>
		public override int getPriority()
		{
			return 149;
		}
		
		public override bool is3D()
		{
			return true;
		}
		
		public override AudioMixerGroup getMixerGroup()
		{
			return MixerGroups.getInstance().Game;
		}
		
		public override AudioRolloffMode getRolloffMode()
		{
			return RolloffMode;
		}
		
		public override float getMinDistance()
		{
			return MinDistance;
		}
		
		public override float getMaxDistance()
		{
			return MaxDistance;
		}
		#endregion

		#region Public Fields

		public ComponentName Component;
		
		public AudioRolloffMode RolloffMode = AudioRolloffMode.Logarithmic;

		[Range(0f, 100f)]
		public float MinDistance = 1f;

		[Range(0f, 500f)]
		public float MaxDistance = 500f;

		#endregion
	}
	
	[Serializable]
	public class AmbientSoundDefinition : SoundDefinition
	{
		#region Public Members

		public override int getPriority()
		{
			return SoundList.AmbientPriority;
		}
		#endregion
	}
	
	[Serializable]
	public class BasicSoundDefinition : SoundDefinition
	{
		#region Public Members

		public override int getPriority()
		{
			return SoundList.UiPriority;
		}

		public override bool is3D()
		{
			return false;
		}

		public override AudioMixerGroup getMixerGroup()
		{
			return MixerGroups.getInstance().Ui;
		}
		#endregion
	}

	[Serializable]
	public class MusicDefinition : SoundDefinition
	{
		#region Public Members
		public override int getPriority()
		{
			return SoundList.MusicPriority;
		}

		public override bool is3D()
		{
			return false;
		}
		
		public override AudioMixerGroup getMixerGroup()
		{
			return MixerGroups.getInstance().Music;
		}
		#endregion
	}

	[Serializable]
	public class MeteorSoundDefinition : GameSoundDefinition
	{
		#region Public Fields

		/// <summary>
		/// Two extra distances, 10 and 200 by default, added on top of the inherited MinDistance
		/// and MaxDistance; the definition classes here do not read them.
		/// </summary>
		public float NearDistance = 10f;
		public float FarDistance = 200f;

		#endregion
	}
}
