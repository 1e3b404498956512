/*
 * Owns the 3D title backdrop. It instantiates the current planet's title-scene prefab, finds named
 * marker objects in it, configures the main light and starts the ship's engine particles. Each
 * update moves the camera, field of view and ship sway over the accumulated mTime, keeps material
 * sun positions and the light direction aimed from the markers, and slides the left overlay in.
 * The marker getters convert scene positions into screen pixels for the menu states' layout, so
 * create must run before they or update are called. switchPlanet moves to the next planet,
 * destroys the scene and creates it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public class TitleScene : Singleton<TitleScene>
	{
		public TitleScene()
		{
		}

		public void create()
		{
			// The left-side overlay starts a quarter screen width off to the left and slides in
			// through updateOffset.
			mLeftOffset = Screen.width * 0.25f;

			Light light = MainLight.getInstance().getLightComponent();

			RenderSettings.fog = false;
			RenderSettings.ambientLight = Color.black;
			light.color = Color.white;
			light.intensity = 0.9f;
			light.shadows = LightShadows.Hard;
			
			Planet planet = PlanetManager.getCurrentPlanet();
			
			mSceneObject = Object.Instantiate(planet.getDefinition().TitleScene);
			mSceneObject.name = "TitleScene";
			// findNamed logs an error and returns null when a marker is missing.
			mSunPosPlanet = findNamed("SunPosPlanet");
			mShip = findNamed("MenuShip");
			mSunPosShip = findNamed("SunPosShip");
			mTitleLocation = findNamed("TitleLocation");
			mMenuLocation = findNamed("MenuLocation");
			mSettingsLocation = findNamed("SettingsLocation");
			
			CameraManager.getInstance().onTitleScene();
			
			mEngineParticles = new List<ParticleSystemData>();
			// The particle systems gathered here are released through ParticleManager in destroy;
			// each create builds a new list.
			ColonyShip.addColonyEngineParticles(mShip, mEngineParticles);
			for(int i = 0; i < mEngineParticles.Count; ++i)
			{
				mEngineParticles[i].setEmissionEnabled(true);
			}

			MusicManager.getInstance().onTitle();
		}

		private GameObject findNamed(string name)
		{
			GameObject namedObject = mSceneObject.findNamedObject(name);
			
			if(namedObject == null)
			{
				Debug.LogError("Could not find object in menu: " + name);
			}
			
			return namedObject;
		}
	
		public override void destroy()
		{
			if(mSceneObject != null)
			{
				Object.Destroy(mSceneObject);
				mSceneObject = null;
			}

			for(int i = 0; i < mEngineParticles.Count; ++i)
			{
				ParticleManager.getInstance().destroy(mEngineParticles[i]);
			}
		}

		public Vector2 getTitleLocation()
		{
			return getLocation(mTitleLocation.transform);
		}
		
		public Vector2 getMenuLocation()
		{
			return getLocation(mMenuLocation.transform);
		}

		public Vector2 getSettingsLocation()
		{
			return getLocation(mSettingsLocation.transform);
		}

		private Vector2 getLocation(Transform transform)
		{
			// Treats the marker's x and y as coordinates in the range -1 to 1, flipping y for
			// GUI's top-down space. For example, (0.5, 0.5) becomes (0.75, 0.25), which is (1440,
			// 270) on a 1920x1080 screen.
			Vector2 location = new Vector2(transform.position.x, -transform.position.y);
			location *= 0.5f;
			location += new Vector2(0.5f, 0.5f);
			location = Vector2.Scale(location, new Vector2(Screen.width, Screen.height));
			return location;
		}

		public void onGui()
		{
			// Hide overlay while the space key is held.
			if(Input.GetKey(KeyCode.Space))
			{
				return;
			}

			TitleTextures titleTextures = ResourceList.getInstance().Title;

			Texture2D topLeftTexture = titleTextures.BackgroundTopLeft;
			
			// Scaled against a 1080-pixel reference height and shifted left by the sliding offset.
			float topLeftHeight = Screen.height * topLeftTexture.height / 1080f;
			GUI.DrawTexture(new Rect(-mLeftOffset, 0, topLeftHeight * topLeftTexture.width / topLeftTexture.height, topLeftHeight), topLeftTexture);
			
			Texture2D bottomLeftTexture = titleTextures.BackgroundBottomLeft;

			float bottomLeftHeight = Screen.height * bottomLeftTexture.height / 1080f;
			GUI.DrawTexture(new Rect(-mLeftOffset, Screen.height - bottomLeftHeight, bottomLeftHeight * bottomLeftTexture.width / bottomLeftTexture.height, bottomLeftHeight), bottomLeftTexture);
			
			GUIStyle versionStyle = Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Normal, FontStyle.Normal, TextAnchor.UpperLeft, FontType.Normal);
			GUIContent versionContent = new GUIContent("1.2.1");
			Vector2 versionSize = versionStyle.CalcSize(versionContent);
			// Places the label 3 px in from the bottom-right corner using its measured size.
			Rect versionRect = new Rect(Screen.width - versionSize.x - 3, Screen.height - versionSize.y - 3, 200, 100);

			GUI.Label(versionRect, versionContent, versionStyle);
		}

		public void update(float timeStep)
		{
			// Ignores the passed step and uses the smoothed frame time capped at 0.1 s, so a long
			// frame cannot make the animation jump.
			timeStep = Mathf.Min(Time.smoothDeltaTime, 0.1f);
			mTime += timeStep;
			
			Renderer[] renderers = mSceneObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers)
			{
				Material material = renderer.sharedMaterial;
				
				if(material == null)
				{
					Debug.LogError("Could not find material in renderer: " + renderer.name);
				}
				// Sets the value on the shared material, so it reaches every renderer that uses
				// that material.
				material.SetVector(ShaderProperty.SunPos, mSunPosPlanet.transform.position);
			}
			
			// The light points from the sun marker toward the scene origin.
			Singleton<MainLight>.getInstance().getGameObject().transform.forward = -mSunPosShip.transform.position.normalized;
			
			GameObject cameraObject = CameraManager.getInstance().getCamera();
			Camera camera = cameraObject.GetComponent<Camera>();

			// The camera moves on a looping path in the z = 0 plane, and the field of view swings
			// between 55 and 65 degrees.
			cameraObject.transform.position = new Vector3(Mathf.Sin(mTime), Mathf.Cos(mTime * 0.5f), 0);

			camera.fieldOfView = 60 - Mathf.Sin(mTime * 0.25f) * 5;
			mShip.transform.localRotation = Quaternion.Euler(Mathf.Sin(mTime * 0.3f) * 5, Mathf.Cos(mTime * 0.5f) * 5, Mathf.Sin(mTime * 0.4f) * 5);

			updateOffset(ref mLeftOffset);
		}

		public void switchPlanet()
		{
			// Advances the planet index and wraps past the last planet back to 0.
			PlanetManager.getInstance().setCurrentPlanetIndex((PlanetManager.getInstance().getCurrentPlanetIndex() + 1) % TypeList<Planet, PlanetList>.getCount());
			destroy();
			create();
		}

		/// <summary>
		/// Moves a positive offset toward zero at 0.1 × screen width plus min(offset, 0.25 × screen
		/// height) pixels per second, with the frame time capped at 0.05 s, and clamps the result
		/// at 0. For W = 1920, H = 1080 and offset 480, the speed is 192 + 270 = 462 px/s, about
		/// 7.7 px per 1/60 s frame. Zero or negative offsets are left as they are.
		/// </summary>
		public void updateOffset(ref float offset)
		{
			if(offset > 0)
			{
				offset -= Mathf.Min(Time.smoothDeltaTime, 0.05f) * (Screen.width * 0.1f + Mathf.Clamp(offset, 0, Screen.height * 0.25f));
				if(offset < 0)
				{
					offset = 0;
				}
			}
		}

		private float mLeftOffset;

		private float mTime;
		private Material mPlanetMaterial;
		private GameObject mShip;
		private GameObject mSceneObject;
		private GameObject mSunPosPlanet;
		private GameObject mSunPosShip;
		private GameObject mTitleLocation;
		private GameObject mMenuLocation;
		private GameObject mSettingsLocation;
		private List<ParticleSystemData> mEngineParticles;
	}
}
