using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// This utility class helps with loading resources.
	/// </summary>
	public class ResourceUtil
	{
		/// <summary>
		/// Generic method to load a resource of any type.
		/// </summary>
		/// <typeparam name="T">Resource type to load.</typeparam>
		/// <param name="path">Path of resource to load.</param>
		/// <returns>The resource.</returns>
		public static T load<T>(string path)
		{
			// The double cast through object lets any T be requested; a type mismatch throws
			// InvalidCastException here rather than returning null.
			T resource = (T)(object)Resources.Load(path);
			// Failures are only logged, so callers still receive null and must check it
			// themselves.
			if (resource == null)
			{
				Debug.LogError("Could not load " + typeof(T).Name + ": " + path);
			}

			return resource;
		}

		/// <summary>
		/// Loads a prefab from the given path in the Unity resources.
		/// </summary>
		/// <param name="path">Path of prefab.</param>
		/// <returns>The prefab.</returns>
		public static GameObject loadPrefab(string path)
		{
			// A missing prefab is reported twice, once as an error by load and once as this
			// warning.
			GameObject prefab = load<GameObject>(path);

			if ( prefab == null )
			{
				Debug.LogWarning("Could not load prefab: " + path);
			}

			return prefab;
		}

		/// <summary>
		/// Loads a Texture2D icon resource.
		/// </summary>
		/// <param name="path">Path of icon.</param>
		/// <returns>Loaded texture.</returns>
		public static Texture2D loadIcon(string path)
		{
			Texture2D texture = load<Texture2D>("Textures/Icons/" + path);
			// The name is set to the path without the "Textures/Icons/" prefix, so later lookups
			// by name use the short form.
			texture.name = path;
			return texture;
		}

		/// <summary>
		/// Checks whether an icon exists.
		/// </summary>
		/// <param name="path">Path of texture.</param>
		/// <returns>True if the icon exists, false otherwise.</returns>
		public static bool iconExists(string path)
		{
			Object texture = Resources.Load("Textures/Icons/" + path);
			return texture != null;
		}

		/// <summary>
		/// Loads an icon texture and applies the default color to it.
		/// </summary>
		/// <param name="path">Path of texture.</param>
		/// <returns>Loaded texture.</returns>
		public static Texture2D loadIconColor(string path)
		{
			string texturePath = "Textures/Icons/" + path;
			Texture2D texture = load<Texture2D>(texturePath);
			// The name is assigned before the null check, so a missing icon throws here and the
			// warning below is never reached.
			texture.name = path;
			if (texture == null)
			{
				Debug.LogWarning("Could not load icon: " + texturePath);
			}
			texture = Util.applyColor(texture);

			return texture;
		}

		/// <summary>
		/// Loads an icon texture and applies a specific color to it.
		/// </summary>
		/// <param name="path">Path of texture.</param>
		/// <param name="color">Color to use.</param>
		/// <returns>Loaded texture.</returns>
		public static Texture2D loadIconColor(string path, Color color)
		{
			Texture2D texture = load<Texture2D>("Textures/Icons/" + path);
			// The name is set on the texture returned by applyColor, which may be a different
			// object from the one loaded.
			texture = Util.applyColor(texture, color);
			texture.name = path;
			return texture;
		}
	}

	/// <summary>
	/// Basic data structure to hold selection data for selectable objects.
	/// </summary>
	public class SelectionInfo
	{
		/// <summary>
		/// Distance is stored as given; nothing here fixes its unit or sign.
		/// </summary>
		private Selectable	mSelectable;
		private float		mDistance;

		public SelectionInfo(Selectable selectable, float distance)
		{
			mSelectable = selectable;
			mDistance	= distance;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}

		public float getDistance()
		{
			return mDistance;
		}
	}
}
