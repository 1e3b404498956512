/*
 * Runs the two steps of starting a new game: choosing a planet from a row of 3D models, then
 * choosing a spot on it and naming the colony. load sets the light, camera and field of view and
 * creates one model per planet list entry under a "Scene" object. mSelectedPlanet picks the mode
 * for both update and onGui. At -1, the unlocked planet nearest the mouse is highlighted and spun,
 * and a click calls onPlanetSelected. Otherwise the chosen planet pans into a close-up, mouse
 * drags change mLatitude and mLongitude, and onGui shows details, the name field and the start
 * button. Start passes getSeed to GameManager; destroy removes the scene and restores the field of
 * view.
 */
using UnityEngine;

namespace Planetbase
{
	public class GameStateLocationSelection : GameState
	{
		public GameStateLocationSelection()
		{
		}

		const float PlanetSelectScale					= 0.9f;
		const float PlanetSelectHighlightedScale		= 0.91f;
		const float PlanetLocationSelectScale			= 1.5f;

		/// <summary>
		/// Its z is the depth passed to ScreenToWorldPoint when spreading the planets along x.
		/// </summary>
		static readonly Vector3 PlanetPos				= new Vector3(0.0f, 0.0f, 6.0f);
		static readonly Vector3 LightPos				= new Vector3(12.0f, 7.0f, -10.0f);
		static readonly Vector3 LockedLightPos			= new Vector3(25.0f, 40.0f, 100.0f);
		static readonly Vector3 PlanetLocationSelectPos	= new Vector3(-0.55f, 0.0f, 5.0f);

		private void placePlanets()
		{
			for(int i = 0; i < mPlanets.Length; ++i)
			{
				mPlanets[i].transform.position = getPlanetPosition(i);
	
				Planet planet		= TypeList<Planet, PlanetList>.get()[i];
				Renderer[] renderers	= mPlanets[i].GetComponentsInChildren<Renderer>();
				// A planet counts as locked while its required milestones exceed the profile's
				// total completed milestones.
				bool locked			= planet.getMilestonesToUnlock() > Singleton<Profile>.getInstance().getTotalMilestoneCount();
				Vector3 lightPos	= locked ? LockedLightPos : LightPos;
				// Each planet gets its own light x, shifted by i times z times 0.15. For planet 2
				// this gives 12 + 2·(-10)·0.15 = 9 when unlocked, and 25 + 2·100·0.15 = 55 when
				// locked.
				lightPos.x			+= i * lightPos.z * 0.15f;
				for(int j = 0; j < renderers.Length; ++j)
				{
					// This writes to the shared material, so every renderer using that material
					// sees this sun position.
					renderers[j].sharedMaterial.SetVector(ShaderProperty.SunPos, lightPos);
				}
			}
		}

		/// <summary>
		/// Shrinks the models as the planet count grows: 0.5 + 2/count, which is 1.0 for 4 planets,
		/// 0.75 for 8 and 1.5 for 2.
		/// </summary>
		float getPlanetCountScale()
		{
			return 0.5f + 4.0f / TypeList<Planet, PlanetList>.getCount() * 0.5f;
		}

		/// <summary>
		/// Splits the screen width into count equal slots, offset by half of side. For width 1920
		/// and 4 planets, side is 153.6 and dist is 220.8, so i=0 gives 297.6 and i=3 gives 1622.4.
		/// </summary>
		float getPlanetScreenPosition(int i)
		{
			float side	= Screen.width * 0.4f / (TypeList<Planet, PlanetList>.getCount() + 1.0f);
			float dist	= (Screen.width - side) / (TypeList<Planet, PlanetList>.getCount() * 2.0f);
			return side * 0.5f + dist * 2.0f * i + dist;
		}

		Vector3 getPlanetPosition(int i)
		{
			float posX			= getPlanetScreenPosition(i);
			// Only the world x of that screen column is kept; y and z come from PlanetPos.
			Vector3 pos			= Camera.main.ScreenToWorldPoint(new Vector3(posX, 0.0f, PlanetPos.z));
			pos					= PlanetPos + new Vector3(pos.x, 0.0f, 0.0f);
			return pos;
		}

		GameObject createPlanet(Planet planet, int index)
		{
			GameObject gameObject			= GameObject.Instantiate(planet.getPrefab());
			gameObject.name					= "Planet (" + planet.GetType().Name + ")";
			gameObject.transform.localScale	= new Vector3(PlanetSelectScale, PlanetSelectScale, PlanetSelectScale);
			// The model is parented to mScene so destroy removes it together with the scene.
			gameObject.transform.SetParent(mScene.transform, false);
			gameObject.transform.position	= getPlanetPosition(index);

			return gameObject;
		}

		public override bool load()
		{
			// Lighting
			GameObject lightObject 			= Singleton<MainLight>.getInstance().getGameObject();
			lightObject.transform.rotation	= Quaternion.Euler(0.0f, 0.0f, 0.0f);
			lightObject.transform.position	= LightPos;

			// Camera
			SimpleTransform planetSelectCamera	= new SimpleTransform(Vector3.zero, Quaternion.Euler(0.0f, 0.0f, 0.0f));
			CameraManager.getInstance().transition(planetSelectCamera, 0.0f);
			Camera.main.backgroundColor	= new Color(0.0f, 0.0f, 0.0f);
			// Saved so destroy can restore the camera after the 30-degree view used here.
			mPreviousFov				= Camera.main.fieldOfView;
			Camera.main.fieldOfView		= 30.0f;

			// Scene
			mScene			= new GameObject();
			mScene.name		= "Scene";
			mPlanets		= new GameObject[TypeList<Planet, PlanetList>.get().Count];
			for(int i = 0; i < mPlanets.Length; ++i)
			{
				mPlanets[i] = createPlanet(TypeList<Planet, PlanetList>.get()[i], i);
			}

			GameObject environment		= GameObject.Instantiate(ResourceList.getInstance().PrefabPlanetSelectionScene);
			environment.name			= "background";
			environment.transform.SetParent(mScene.transform, false);

			// Sets each planet's sun position on its materials, which createPlanet does not do.
			placePlanets();

			return true;
		}

		public override void onGui()
		{
			if(mSelectedPlanet >= 0)
			{
				onLocationSelectGui();
			}
			else
			{
				onPlanetSelectGui();
			}
		}

		void onPlanetSelectGui()
		{
			float width		= Screen.width * 0.5f;
			float height	= Screen.height * 0.5f;
			float margin	= Screen.height * 0.1f;
			Vector2 buttonSize = GuiRenderer.getMenuButtonSize(FontSize.VeryLarge);

			// Header
			renderTitle(StringList.get("select_planet"));

			// Exit
			Rect backRect = new Rect(width - buttonSize.x * 0.5f, Screen.height - margin - buttonSize.y, buttonSize.x, buttonSize.y);
			if(mGuiRenderer.renderTitleButton(backRect, StringList.get("back"), FontSize.VeryLarge, true))
			{
				GameManager.getInstance().setGameStateTitle();
			}

			// Planets
			GUIStyle labelStyle			= new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title));
			GUIStyle difficultyStyle	= new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title));
			float w = Screen.width * 0.2f;
			float h = Screen.height * 0.1f;
			for(int i = 0; i < mPlanets.Length; ++i)
			{
				Planet planet	= TypeList<Planet, PlanetList>.get()[i];
				// Locked planets show the number of milestones they need instead of the gauge.
				bool locked		= planet.getMilestonesToUnlock() > Singleton<Profile>.getInstance().getTotalMilestoneCount();
				float x			= getPlanetScreenPosition(i);
				GUI.Label(new Rect(x - w * 0.5f, height - Screen.height * 0.32f, w, h), planet.getName(), labelStyle);
				GUI.Label(new Rect(x - w * 0.5f, height - Screen.height * 0.28f, w, h), planet.getDifficultyString(), difficultyStyle);
				if(locked)
				{
					GUI.Label(new Rect(x - w * 0.5f, height + Screen.height * 0.175f, w, Screen.height * 0.1f), StringList.get("need_milestones", planet.getMilestonesToUnlock().ToString()), labelStyle);
				}
				else
				{
					renderMilestoneGauge(i, x, height + Screen.height * 0.25f);
				}
			}
			mGuiRenderer.renderTooltip();
		}

		void onLocationSelectGui()
		{
			float width			= Screen.width * 0.5f;
			float height		= Screen.height * 0.5f;
			float margin		= Screen.height * 0.1f;
			Vector2 buttonSize	= GuiRenderer.getMenuButtonSize(FontSize.VeryLarge);

			// Details are drawn only once the pan has finished; during the pan nothing is drawn
			// here.
			if(mTransition >= 1.0f)
			{
				Planet planet	= TypeList<Planet, PlanetList>.get()[mSelectedPlanet];

				// Header
				renderTitle(StringList.get("select_location"));

				float fieldMargin	= Screen.height * 0.05f;
				float fieldWidth	= fieldMargin * 5.0f;
				float fieldLeft		= Screen.width - margin - fieldWidth * 2.5f;
				GUIStyle labelStyle			= new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Title));
				GUIStyle textFieldStyle		= new GUIStyle(mGuiRenderer.getTextFieldStyle(FontSize.Large, FontStyle.Bold));
				GUIStyle descriptionStyle	= new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Normal, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Normal));
				float textMargin			= buttonSize.y * 0.75f;
				Rect textRect				= new Rect(fieldLeft, height - Screen.height * 0.3f, buttonSize.x * 2.5f, buttonSize.y);

				GUI.Label(textRect, planet.getName(), labelStyle);
				textRect.y += textMargin;

				GUI.Label(textRect, planet.getDescription(), descriptionStyle);
				textRect.y += textMargin * 2.0f;

				GUI.Label(textRect, StringList.get("characteristics"), labelStyle);
				textRect.y += textMargin;

				GUI.Label(textRect, planet.getCharacteristicsString(), descriptionStyle);
				textRect.y += textMargin * 3.5f;

				GUI.Label(textRect, StringList.get("base_name"), labelStyle);
				textRect.y += textMargin;
				Colony colony = Singleton<Colony>.getInstance();
				// The text field's result is written back to the colony every frame. Latitude and
				// longitude are copied as well, so the colony always matches the current view.
				colony.setName(GUI.TextField(new Rect(textRect.x, textRect.y, Screen.height * 0.25f, textMargin * 0.75f), Singleton<Colony>.getInstance().getName(), textFieldStyle));
				colony.setLatitude(getLatitudeInt());
				colony.setLongitude(getLongitudeInt());
				textRect.y += textMargin * 2.0f;
				GUI.Label(textRect, StringList.get("location"), labelStyle);
				textRect.y += textMargin;
				GUI.Label(textRect, getLocationString(), labelStyle);

				Rect startRect = new Rect(width - buttonSize.x * 0.5f - margin, Screen.height - margin - fieldMargin, buttonSize.x, buttonSize.y);
				if(mGuiRenderer.renderTitleButton(startRect, StringList.get("back"), FontSize.VeryLarge, true))
				{
					onLocationSelectCancelled();
				}
				startRect.x += buttonSize.x + margin * 0.5f;
				// Unavailable planets show a disabled button in place of the start button.
				if(planet.isAvailable())
				{
					// Start can only be pressed while the colony name is valid.
					GUI.enabled = Singleton<Colony>.getInstance().isValidName();
					if(mGuiRenderer.renderTitleButton(startRect, StringList.get("start_game"), FontSize.VeryLarge, true))
					{
						Debug.Log("Selected location: lat: " + getLatitudeInt() + ", lon: " + getLongitudeInt());
						GameManager.getInstance().setGameStateGameNew(getSeed(), mSelectedPlanet, false, null);
					}
				}
				else
				{
					GUI.enabled = false;
					mGuiRenderer.renderTitleButton(startRect, "Unimplemented", FontSize.VeryLarge, true);
				}
				GUI.enabled = true;

				// The crosshair is centred on the screen projection of the point the chosen planet
				// pans to.
				Vector3 crosshairPos	= Camera.main.WorldToScreenPoint(PlanetLocationSelectPos);
				float crosshairSide		= Screen.height * 0.25f;
				GUI.DrawTexture(new Rect(crosshairPos.x - crosshairSide * 0.5f, crosshairPos.y - crosshairSide * 0.5f, crosshairSide, crosshairSide), ResourceList.getInstance().TextureCrosshair);

			}
		}

		string getLocationString()
		{
			return Util.getLocationString(getLatitudeInt(), getLongitudeInt());
		}

		void renderTitle(string text)
		{
			float width	= Screen.width * 0.4f;
			float height= Screen.height * 0.1f;
			float halfW	= Screen.width * 0.5f;
			float halfH	= Screen.height * 0.5f;
			GUIStyle titleStyle = new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Huge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Title));
			GUI.Label(new Rect(halfW - width * 0.5f, halfH - Screen.height * 0.4f, width, height), text, titleStyle);
		}

		/// <summary>
		/// Draws one icon per milestone in a row centred on x, using the completed texture where
		/// this planet has finished that milestone, then a "done/total" label underneath. With 4
		/// milestones, the centre offsets are -1.5, -0.5, 0.5 and 1.5 steps of 0.75·side, so
		/// neighbouring icons overlap by a quarter.
		/// </summary>
		public void renderMilestoneGauge(int planetIndex, float x, float y)
		{
			GUIStyle labelStyle	= mGuiRenderer.getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Normal);
			GUIStyle titleLabelStyle = mGuiRenderer.getLabelStyle(FontSize.VeryLarge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Title);

			float side			= GuiStyles.getIconSizeMedium() * 0.8f * getPlanetCountScale();

			int count			= TypeList<Milestone, MilestoneList>.get().Count;
			for(int i = 0; i < count; ++i)
			{
				Milestone milestone = null;
				if(i < TypeList<Milestone, MilestoneList>.get().Count)
				{
					milestone = TypeList<Milestone, MilestoneList>.get()[i];
				}
				bool completed		= false;
				if(milestone != null)
				{
					completed		= Singleton<Profile>.getInstance().isMilestoneCompleted(planetIndex, milestone);
				}
				Texture2D texture	= completed ? ResourceList.getInstance().TextureMilestoneGaugeCompleted : ResourceList.getInstance().TextureMilestoneGauge;

				float separation	= side * 0.75f;
				float center		= i - count * 0.5f + 0.5f;

				Rect rect			= new Rect(x + center * separation - side * 0.5f, y - side, side, side);

				GUIContent content	= new GUIContent();
				content.tooltip		= milestone.getName();

				GUI.DrawTexture(rect, texture);
				// The empty label carries the milestone name as a tooltip, which
				// mGuiRenderer.renderTooltip draws at the end of onPlanetSelectGui.
				GUI.Label(rect, content, labelStyle);
			}

			float labelWidth	= Screen.width * 0.1f;
			string milestoneCount	= Singleton<Profile>.getInstance().getMilestoneCount(planetIndex) + "/" + count;
			GUI.Label(new Rect(x - labelWidth * 0.5f, y + side * 0.5f, labelWidth, Screen.height * 0.1f), milestoneCount, titleLabelStyle);
		}

		public override void update(float timeStep)
		{
			if(mSelectedPlanet >= 0)
			{
				updateLocationSelect(timeStep);
			}
			else
			{
				updatePlanetSelect(timeStep);
			}
		}

		private void updateLocationSelect(float timeStep) 
		{
			// Pan into final position
			if(mTransition < 1.0f)
			{
				// The transition rises by twice timeStep and is clamped to 1, so the pan takes
				// about half a second. Position, scale (0.9 to 1.5) and rotation all follow it.
				mTransition							= Mathf.Clamp01(mTransition + timeStep * 2.0f);
				GameObject selectedPlanetGameObject	= mPlanets[mSelectedPlanet];
				selectedPlanetGameObject.transform.position = Vector3.Lerp(getPlanetPosition(mSelectedPlanet), PlanetLocationSelectPos, mTransition);
				float scale							= Mathf.Lerp(PlanetSelectScale, PlanetLocationSelectScale, mTransition);
				selectedPlanetGameObject.transform.localScale = new Vector3(scale, scale, scale);

				Transform parentTransform			= mPlanets[mSelectedPlanet].transform;
				// Latitude tilts around x and longitude then turns around y. Scaling both by
				// mTransition eases the planet from an unrotated start.
				parentTransform.rotation			= Quaternion.Euler(-mLatitude * mTransition, 0.0f, 0.0f);
				parentTransform.rotation			*= Quaternion.Euler(0.0f, mLongitude * mTransition, 0.0f);
			}
			else
			{
				Transform parentTransform			= mPlanets[mSelectedPlanet].transform;
				parentTransform.rotation			= Quaternion.Euler(-mLatitude, 0.0f, 0.0f);
				parentTransform.rotation			*= Quaternion.Euler(0.0f, mLongitude, 0.0f);
			}

			// Mouse control
			float deltaX	= 0.0f;
			float deltaY	= 0.0f;
			// Dividing by the screen height makes a drag across the same fraction of the screen
			// turn the planet by a similar angle. For example, at height 1000 a 10-pixel drag over
			// a 0.02 s frame adds 10·0.02·5 = 1 degree of longitude.
			float maxRotSpeedX	= 5000.0f / Screen.height;
			float maxRotSpeedY	= 10000.0f / Screen.height;
			if(Input.GetMouseButton(0))
			{
				deltaX			= (mLastMousePos.x - Input.mousePosition.x) * Time.deltaTime * maxRotSpeedX;
				deltaY			= (Input.mousePosition.y - mLastMousePos.y) * Time.deltaTime * maxRotSpeedY;
			}

			// Only the larger axis of the drag is applied each frame, so the planet turns either
			// east-west or north-south, not both at once.
			if(Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
			{
				mLongitude			+= deltaX;
			}
			else
			{
				mLatitude			-= deltaY;
			}

			// Latitude stays within ±60. Longitude wraps by one 360 step, so 185 becomes -175.
			mLatitude				= Mathf.Clamp(mLatitude, -60.0f, 60.0f);
			if(mLongitude > 180.0f)
			{
				mLongitude	-= 360.0f;
			}
			if(mLongitude < -180.0f)
			{
				mLongitude	+= 360.0f;
			}
			// The mouse position is stored even when no button is down, so a new drag starts from
			// last frame's position rather than an old one.
			mLastMousePos			= Input.mousePosition;
		}

		private void updatePlanetSelect(float timeStep) 
		{
			// Positions are recomputed from the current screen width every frame.
			placePlanets();
			mHighlightedPlanet		= -1;
			for(int i = 0; i < mPlanets.Length; ++i)
			{
				Vector3 screenPos	= Camera.main.WorldToScreenPoint(mPlanets[i].transform.position);
				Vector2 guiPos		= new Vector2(screenPos.x, Screen.height - screenPos.y);
				Vector2 diff		= (guiPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				// Any unlocked planet within a tenth of the screen width of the mouse qualifies;
				// if several do, the highest index wins.
				if(diff.magnitude < Screen.width * 0.1f && TypeList<Planet, PlanetList>.get()[i].getMilestonesToUnlock() <= Singleton<Profile>.getInstance().getTotalMilestoneCount())
				{
					mHighlightedPlanet = i;
				}
				// The highlighted planet is drawn slightly larger, and every planet is multiplied
				// by the count scale.
				float scale			= (mHighlightedPlanet == i) ? PlanetSelectHighlightedScale : PlanetSelectScale;
				scale				*= getPlanetCountScale();
				mPlanets[i].transform.localScale		= new Vector3(scale, scale, scale);
			}
			if(mHighlightedPlanet != -1)
			{
				Vector3 rotation							= mPlanets[mHighlightedPlanet].transform.rotation.eulerAngles;
				// The highlighted planet spins at 20 degrees per second around y, and any other
				// axis of its rotation is dropped.
				mPlanets[mHighlightedPlanet].transform.rotation	= Quaternion.Euler(0.0f, rotation.y + timeStep * 20.0f, 0.0f);
			}

			// Selection happens on button release, so the press that began over the planet does
			// not also start a drag.
			if(Input.GetMouseButtonUp(0) && mHighlightedPlanet != -1)
			{
				onPlanetSelected(mHighlightedPlanet);
			}
		}

		private void onPlanetSelected(int index)
		{
			Singleton<PlanetManager>.getInstance().setCurrentPlanetIndex(index);
			mSelectedPlanet			= index;
			mHighlightedPlanet		= -1;
			mTransition				= 0.0f;
			mLatitude 				= 0.0f;
			// Longitude is re-randomised for each selection, so each visit starts at a different
			// spot.
			mLongitude 				= Random.Range(-180.0f, 180.0f);

			for(int i = 0; i < mPlanets.Length; ++i)
			{
				GameObject gameObject = mPlanets[i];
				if(i != index)
				{
					gameObject.SetActive(false);
				}
			}

			Colony colony			= Singleton<Colony>.getInstance();
			// The default name is the localized "base", the planet's letter and a number from 1 to
			// 99, since the integer form of Random.Range excludes its upper bound.
			colony.setName(StringList.get("base") + " " + PlanetManager.getCurrentPlanet().getLetter() + Random.Range(1, 100));
			colony.setLatitude(getLatitudeInt());
			colony.setLongitude(getLongitudeInt());
		}

		/// <summary>
		/// Resets the chosen planet's rotation and shows all models at the base scale. The next
		/// updatePlanetSelect puts back their positions and count scaling.
		/// </summary>
		private void onLocationSelectCancelled()
		{
			mTransition 							= 0.0f;
			mPlanets[mSelectedPlanet].transform.rotation	= Quaternion.Euler(0.0f, 0.0f, 0.0f);
			mSelectedPlanet							= -1;
			mHighlightedPlanet						= -1;
			foreach(GameObject gameObject in mPlanets)
			{
				gameObject.SetActive(true);
				gameObject.transform.localScale			= new Vector3(PlanetSelectScale, PlanetSelectScale, PlanetSelectScale);
			}
		}

		public override void destroy()
		{
			Object.Destroy(mScene);
			mScene						= null;
			Camera.main.fieldOfView 	= mPreviousFov;
			mGuiRenderer.destroy();
		}

		public override bool isCameraFixed()
		{
			return true;
		}

		private int getSeed()
		{
			// Packs both coordinates into one integer. Longitude -45 and latitude 12 give -44988.
			// Since latitude stays within ±60, different integer coordinates give different seeds.
			return getLongitudeInt() * 1000 + getLatitudeInt();
		}

		public override bool shouldFadeIn()
		{
			return true;
		}

		private int getLatitudeInt()
		{
			// Floors toward negative infinity, so -0.5 becomes -1.
			return Mathf.FloorToInt(mLatitude);
		}

		private int getLongitudeInt()
		{
			return Mathf.FloorToInt(mLongitude);
		}

		Vector3 				mLastMousePos = Vector2.zero;
		GuiRenderer 			mGuiRenderer = new GuiRenderer();
		float					mLongitude	= Random.Range(-180.0f, 180.0f);
		float					mLatitude	= 0.0f;
		int						mSelectedPlanet	= -1;
		int						mHighlightedPlanet = -1;
		GameObject[]			mPlanets;
		GameObject 				mScene;
		float					mPreviousFov = 0.0f;
		float					mTransition = 0.0f;
	};
};
