using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Helpers on a game object and its whole hierarchy. Searches include the object itself.
	/// Colours go to the renderers' own materials; a layer mask argument limits them to
	/// renderers on those layers (-1 for all).
	/// </summary>
	public static class GameObjectExtensions
	{
		public static GameObject findNamedObject (this GameObject gameObject, string name)
		{
			if (gameObject.name == name)
				return gameObject;
			foreach (Transform child in gameObject.transform)
			{
				GameObject namedObject = child.gameObject.findNamedObject (name);
				if (namedObject != null)
					return namedObject;
			}
			return null;
		}

		public static GameObject findTaggedObject (this GameObject gameObject, string tag)
		{
			if (gameObject.CompareTag (tag))
				return gameObject;
			foreach (Transform child in gameObject.transform)
			{
				GameObject taggedObject = child.gameObject.findTaggedObject (tag);
				if (taggedObject != null)
					return taggedObject;
			}
			return null;
		}

		public static List<GameObject> findTaggedObjects (this GameObject gameObject, string tag)
		{
			List<GameObject> taggedObjects = new List<GameObject> ();
			addTaggedObjects (gameObject, tag, taggedObjects);
			return taggedObjects;
		}

		private static void addTaggedObjects (GameObject gameObject, string tag, List<GameObject> taggedObjects)
		{
			if (gameObject.CompareTag (tag))
				taggedObjects.Add (gameObject);
			foreach (Transform child in gameObject.transform)
				addTaggedObjects (child.gameObject, tag, taggedObjects);
		}

		public static void setLayerRecursive (this GameObject gameObject, int layer)
		{
			gameObject.layer = layer;
			foreach (Transform child in gameObject.transform)
				child.gameObject.setLayerRecursive (layer);
		}

		/// <summary>
		/// Destroys the descendants (not the object itself) that have a T.
		/// </summary>
		public static void destroyChildrenWithComponent<T> (this GameObject gameObject) where T : Component
		{
			foreach (T component in gameObject.GetComponentsInChildren<T> (true))
			{
				if (component.gameObject != gameObject)
					Object.Destroy (component.gameObject);
			}
		}

		/// <summary>
		/// Removes the rigid bodies, so the model is not moved by physics; colliders stay, since
		/// floors are still found by raycasts.
		/// </summary>
		public static void disablePhysics (this GameObject gameObject)
		{
			foreach (Rigidbody rigidbody in gameObject.GetComponentsInChildren<Rigidbody> (true))
				Object.Destroy (rigidbody);
		}

		public static void setVisibleRecursive (this GameObject gameObject, bool visible)
		{
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer> (true))
				renderer.enabled = visible;
		}

		/// <summary>
		/// The material of the first renderer in the hierarchy.
		/// </summary>
		public static Material getFirstMaterial (this GameObject gameObject)
		{
			return gameObject.GetComponentInChildren<Renderer> ().sharedMaterial;
		}

		public static bool hasProperty (this GameObject gameObject, int propertyId)
		{
			return gameObject.getFirstMaterial ().HasProperty (propertyId);
		}

		public static void setColor (this GameObject gameObject, Color color)
		{
			gameObject.GetComponent<Renderer> ().material.color = color;
		}

		public static void setColorRecursive (this GameObject gameObject, Color color, int layerMask = -1)
		{
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer> ())
			{
				if (((1 << renderer.gameObject.layer) & layerMask) != 0)
					renderer.material.color = color;
			}
		}

		public static void setColorPropertyRecursive (this GameObject gameObject, int propertyId, Color color, int layerMask = -1)
		{
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer> ())
			{
				if (((1 << renderer.gameObject.layer) & layerMask) != 0)
					renderer.material.SetColor (propertyId, color);
			}
		}

		public static void setMaterialRecursive (this GameObject gameObject, Material material, bool includeInactive = true)
		{
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer> (includeInactive))
				renderer.material = material;
		}

		/// <summary>
		/// Puts back the materials saved in MaterialComponents (the first one saved on each object
		/// wins) and removes the components.
		/// </summary>
		public static void restoreMaterialRecursive (this GameObject gameObject)
		{
			MaterialComponent[] materialComponents = gameObject.GetComponentsInChildren<MaterialComponent> (true);
			for (int i = materialComponents.Length - 1; i >= 0; --i)
			{
				materialComponents [i].GetComponent<Renderer> ().material = materialComponents [i].getMaterial ();
				Object.Destroy (materialComponents [i]);
			}
		}

		/// <summary>
		/// Computes a smooth copy of every mesh in the hierarchy and keeps it in a MeshComponent
		/// on the mesh's object, for smoothRecursive to use later. The copies go to meshes.
		/// </summary>
		public static void calculateSmoothMeshRecursive (this GameObject gameObject, ObjectList<Mesh> meshes)
		{
			foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter> (true))
			{
				if (meshFilter.sharedMesh == null)
					continue;
				Mesh smoothMesh = createSmoothMesh (meshFilter.sharedMesh);
				meshes.add (smoothMesh);
				meshFilter.gameObject.AddComponent<MeshComponent> ().setMesh (smoothMesh, true);
			}
		}

		/// <summary>
		/// Replaces every mesh in the hierarchy by its smooth copy, computing the copies that
		/// calculateSmoothMeshRecursive did not (those go to meshes). The original meshes of
		/// skinned renderers are kept in MeshComponents for restoreMeshRecursive.
		/// </summary>
		public static void smoothRecursive (this GameObject gameObject, ObjectList<Mesh> meshes)
		{
			foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter> (true))
			{
				if (meshFilter.sharedMesh != null)
					meshFilter.sharedMesh = getSmoothMesh (meshFilter.gameObject, meshFilter.sharedMesh, meshes);
			}
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in gameObject.GetComponentsInChildren<SkinnedMeshRenderer> (true))
			{
				if (skinnedMeshRenderer.sharedMesh == null)
					continue;
				skinnedMeshRenderer.gameObject.AddComponent<MeshComponent> ().setMesh (skinnedMeshRenderer.sharedMesh, false);
				skinnedMeshRenderer.sharedMesh = getSmoothMesh (skinnedMeshRenderer.gameObject, skinnedMeshRenderer.sharedMesh, meshes);
			}
		}

		/// <summary>
		/// Puts back the meshes saved by smoothRecursive (the first one saved on each object wins)
		/// and removes their MeshComponents.
		/// </summary>
		public static void restoreMeshRecursive (this GameObject gameObject)
		{
			MeshComponent[] meshComponents = gameObject.GetComponentsInChildren<MeshComponent> (true);
			for (int i = meshComponents.Length - 1; i >= 0; --i)
			{
				MeshComponent meshComponent = meshComponents [i];
				if (meshComponent.isSmooth ())
					continue;
				SkinnedMeshRenderer skinnedMeshRenderer = meshComponent.GetComponent<SkinnedMeshRenderer> ();
				if (skinnedMeshRenderer != null)
					skinnedMeshRenderer.sharedMesh = meshComponent.getMesh ();
				else
					meshComponent.GetComponent<MeshFilter> ().sharedMesh = meshComponent.getMesh ();
				Object.Destroy (meshComponent);
			}
		}

		private static Mesh getSmoothMesh (GameObject gameObject, Mesh mesh, ObjectList<Mesh> meshes)
		{
			MeshComponent meshComponent = gameObject.GetComponent<MeshComponent> ();
			if (meshComponent != null && meshComponent.isSmooth ())
				return meshComponent.getMesh ();
			Mesh smoothMesh = createSmoothMesh (mesh);
			meshes.add (smoothMesh);
			return smoothMesh;
		}

		/// <summary>
		/// A copy of the mesh where vertices at the same position share the average of their
		/// normals, so hard edges no longer split an outline extruded along the normals.
		/// </summary>
		private static Mesh createSmoothMesh (Mesh mesh)
		{
			Mesh smoothMesh = Object.Instantiate<Mesh> (mesh);
			Vector3[] vertices = mesh.vertices;
			Vector3[] normals = mesh.normals;
			Dictionary<Vector3, Vector3> normalSums = new Dictionary<Vector3, Vector3> ();
			for (int i = 0; i < normals.Length; ++i)
			{
				Vector3 normalSum;
				normalSums.TryGetValue (vertices [i], out normalSum);
				normalSums [vertices [i]] = normalSum + normals [i];
			}
			Vector3[] smoothNormals = new Vector3[normals.Length];
			for (int i = 0; i < normals.Length; ++i)
				smoothNormals [i] = normalSums [vertices [i]].normalized;
			smoothMesh.normals = smoothNormals;
			return smoothMesh;
		}
	}
}
