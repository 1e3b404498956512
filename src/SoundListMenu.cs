using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Contains a list of sounds which can very easily accessed and modified using the trigger attached
	/// </summary>
	public class SoundListMenu : MonoBehaviour
	{
		#region Public Members
		
		/// <summary>
		/// The last constructed menu sound list becomes the instance.
		/// </summary>
		public SoundListMenu()
		{
			mInstance = this;
		}
		
		/// <summary>
		/// Loads the menu prefab only when no instance exists yet, then keeps returning it.
		/// </summary>
		public static SoundListMenu getInstance()
		{
			if(mInstance == null)
			{
				mInstance = ResourceUtil.loadPrefab("Prefabs/Misc/PrefabSoundListMenu").GetComponent<SoundListMenu>();
			}
			
			return mInstance;
		}
		#endregion
		
		#region Public Fields

		/// <summary>
		/// Sound played when clicking any button
		/// </summary>
		[Header("UI Sounds")]
		public BasicSoundDefinition ButtonClick;

		/// <summary>
		/// Sound played when clicking any button that switches a menu
		/// </summary>
		public BasicSoundDefinition ButtonClickMenuSwitch;

		/// <summary>
		/// The music that is played in the menu
		/// </summary>
		[Header("Music")]
		public MusicDefinition Menu;

		#endregion

		#region Private Fields
		private static SoundListMenu mInstance = null;
		#endregion
	}
}
