/*
 * Loads one prefab per prop when the singleton is built, then hands out fresh copies on request.
 */
using UnityEngine;
namespace Planetbase
{
	public class CharacterPropManager : Singleton<CharacterPropManager>
	{
		private GameObject[] mPropPrefabs;
		public CharacterPropManager()
		{
			int count = 5;
			mPropPrefabs = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				mPropPrefabs[i] = ResourceUtil.loadPrefab("Prefabs/Characters/Props/PrefabProp" + ((CharacterProp)i));
			}
		}
		public GameObject createProp(CharacterProp prop)
		{
			// Indexes the preloaded array by the prop's numeric value and clones it on every call.
			return Object.Instantiate<GameObject>(mPropPrefabs[(int)prop]);
		}
	}
}
