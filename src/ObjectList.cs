using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Engine objects made at run time (materials, meshes, textures) that are not freed with the
	/// game objects using them; the owner destroys them all at once.
	/// </summary>
	public class ObjectList<T> where T : UnityEngine.Object
	{
		private List<T> mObjects = new List<T> ();

		public void add (T obj)
		{
			mObjects.Add (obj);
		}

		public void destroyAll ()
		{
			for (int i = 0; i < mObjects.Count; ++i)
				UnityEngine.Object.Destroy (mObjects [i]);
			mObjects.Clear ();
		}
	}
}
