using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Utility class for rendering a 3D text mesh to a texture.
	/// </summary>
	public class TextToTextureRenderer
	{
		/// <summary>
		/// Renders the given text to a texture.
		/// </summary>
		/// <param name="text">Main text to render.</param>
		/// <param name="subtext">Sub-text to render.</param>
		/// <param name="scenePrefab">The Unity prefab to use for rendering.</param>
		public static Texture2D RenderTextToTexture(string text, string subtext, GameObject scenePrefab)
		{
			// Render text into a render texture, which then becomes a normal texture.

			GameObject sceneInstance = GameObject.Instantiate(scenePrefab);
			Camera renderCamera = sceneInstance.GetComponentInChildren<Camera>();
			TextMesh[] textMeshes = sceneInstance.GetComponentsInChildren<TextMesh>();

			// The prefab must contain at least two TextMeshes, with the main text first and the
			// subtext second.
			textMeshes[0].text = text;
			textMeshes[1].text = subtext;

			// Longer titles get a smaller font so they fit: 13 to 14 characters use size 70 and 15
			// or more use 65.
			if ( text.Length > 14 )
			{
				textMeshes[0].fontSize = 65;
			}
			else if ( text.Length > 12 )
			{
				textMeshes[0].fontSize = 70;
			}
			else
			{
				textMeshes[0].fontSize = 75;
			}

			RenderTexture renderTexture = new RenderTexture(512, 128, 0, RenderTextureFormat.ARGB32);
			renderTexture.generateMips = true;
			renderTexture.name = "TextToTexture RenderTexture";
			renderCamera.targetTexture = renderTexture;
			renderCamera.clearFlags = CameraClearFlags.SolidColor;
			renderCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			// Only objects on LayerTextRendering are rendered, so the prefab's text must sit on that layer.
			renderCamera.cullingMask = Constants.LayerMaskTextRendering;
			// ReadPixels reads from the active render texture, so it must be set before Render and
			// before reading, and reset afterwards.
			RenderTexture.active = renderTexture;
			renderCamera.Render();
			Debug.Log("Rendering camera: " + renderCamera.transform.parent.name);

			// A texture created without a format argument is RGBA32 with mipmaps in Unity.
			Texture2D textTexture = new Texture2D(renderCamera.targetTexture.width, renderCamera.targetTexture.height);
			Util.initTexture(textTexture, new Color32(0, 0, 0, 0));
			textTexture.name = "TextToTexture Texture2D";
			textTexture.ReadPixels(new Rect(0, 0, renderCamera.targetTexture.width, renderCamera.targetTexture.height), 0, 0);
			textTexture.Apply();
			RenderTexture.active = null;

			// Cleanup.
			Object.Destroy(sceneInstance);
			// The texture that was read back keeps its own copy of the pixels, so the render
			// texture can be destroyed.
			Object.Destroy(renderTexture);

			return textTexture;
		}
	}
}
