using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Owns the scene's main camera. In the game it is a strategy camera: the camera actions move
	/// it over the ground, turn it and zoom it, it stays over the playable area and between the
	/// zoom heights, and it looks down more steeply the higher it is. A cinematic or a timed
	/// transition takes it over while it runs, focusing on a construction holds it until unfocus,
	/// and the logo and title states place it at fixed spots.
	/// </summary>
	public class CameraManager : Singleton<CameraManager>
	{
		// Heights above the terrain's floor level and the pitch at each end.
		private const float MinHeight = 12.0f;
		private const float MaxHeight = 80.0f;
		private const float MinPitch = 30.0f;
		private const float MaxPitch = 65.0f;
		/// <summary>
		/// Lowest distance to the ground right under the camera, for hills above the floor level.
		/// </summary>
		private const float MinGroundClearance = 5.0f;
		/// <summary>
		/// Half side of the square, centred on the terrain, the camera stays over: the inner
		/// terrain patches, which are always shown.
		/// </summary>
		private const float AreaSize = 450.0f;

		// Speeds, in units or degrees per second; movement is faster the higher the camera is.
		private const float MinMoveSpeed = 25.0f;
		private const float MaxMoveSpeed = 100.0f;
		private const float RotationSpeed = 90.0f;
		private const float ZoomSpeed = 40.0f;
		private const float WheelZoomStep = 100.0f;
		private const float MouseRotationSpeed = 0.25f;

		private const float FocusTime = 0.5f;
		private const float ScrollTime = 0.75f;
		private const float GameStartHeight = 40.0f;

		private const float FieldOfView = 60.0f;
		private const float NearClipPlane = 1.0f;
		private const int AntiAliasingSamples = 4;

		private Camera mCamera;
		private Cinematic mCinematic;

		private SimpleTransform mTransitionStart;
		private SimpleTransform mTransitionTarget;
		private float mTransitionTime;
		private float mTransitionDuration;

		/// <summary>
		/// Placement to go back to on unfocus; not null while focused.
		/// </summary>
		private SimpleTransform mUnfocusedTransform;
		private bool mZoomLocked;
		private Vector3 mLastMousePosition;

		public CameraManager()
		{
			mCamera = Camera.main;
			resetSettings();
			onQualityChanged();
		}

		public GameObject getCamera()
		{
			return mCamera.gameObject;
		}

		public Transform getTransform()
		{
			return mCamera.transform;
		}

		public Vector3 getPosition()
		{
			return mCamera.transform.position;
		}

		public Vector3 getDirection()
		{
			return mCamera.transform.forward;
		}

		/// <summary>
		/// 0 at the lowest zoom height, 1 at the highest.
		/// </summary>
		public float getHeightRatio()
		{
			return getHeightRatio(getPosition().y);
		}

		private float getHeightRatio(float height)
		{
			return Mathf.Clamp01((height - TerrainGenerator.getInstance().getFloorHeight() - MinHeight) / (MaxHeight - MinHeight));
		}

		private float getPitch(float height)
		{
			return Mathf.Lerp(MinPitch, MaxPitch, getHeightRatio(height));
		}

		/// <summary>
		/// Per frame with real time, while the state lets the camera move: runs the cinematic or the
		/// transition if there is one, else reads the player's input.
		/// </summary>
		public void update(float timeStep)
		{
			if(mCinematic != null)
			{
				mCinematic.update(timeStep);
			}
			else if(mTransitionTarget != null)
			{
				updateTransition(timeStep);
			}
			else if(mUnfocusedTransform == null)
			{
				updateInput(timeStep);
			}
		}

		public void fixedUpdate(float timeStep)
		{
			if(mCinematic != null)
			{
				mCinematic.fixedUpdate(timeStep);
			}
		}

		private void updateTransition(float timeStep)
		{
			mTransitionTime += timeStep;
			float t = Mathf.Clamp01(mTransitionTime / mTransitionDuration);

			// Eases in and out.
			SimpleTransform current = new SimpleTransform();
			current.interpolate(mTransitionStart, mTransitionTarget, t * t * (3.0f - 2.0f * t));
			current.apply(getTransform());

			if(t >= 1.0f)
			{
				mTransitionTarget = null;
			}
		}

		private void updateInput(float timeStep)
		{
			KeyBindingManager keyBindingManager = Singleton<KeyBindingManager>.getInstance();
			Transform transform = getTransform();
			Vector3 position = transform.position;
			float yaw = transform.eulerAngles.y;

			// Zoom in is the negative side, so it lowers the camera; so does the wheel turned forward.
			if(!mZoomLocked)
			{
				position.y += keyBindingManager.getCompositeAxis(ActionType.CameraZoomIn, ActionType.CameraZoomOut) * ZoomSpeed * timeStep;
				position.y -= Input.GetAxisRaw(Constants.AxisZoom) * WheelZoomStep;
			}

			// Turning with the keys or by dragging with the middle mouse button.
			yaw += keyBindingManager.getCompositeAxis(ActionType.CameraRotateLeft, ActionType.CameraRotateRight) * RotationSpeed * timeStep;
			if(Input.GetMouseButton(2))
			{
				yaw += (Input.mousePosition.x - mLastMousePosition.x) * MouseRotationSpeed;
			}
			mLastMousePosition = Input.mousePosition;

			// Moving on the ground plane along the heading.
			Quaternion heading = Quaternion.Euler(0.0f, yaw, 0.0f);
			float distance = Mathf.Lerp(MinMoveSpeed, MaxMoveSpeed, getHeightRatio(position.y)) * timeStep;
			position += heading * Vector3.forward * (keyBindingManager.getCompositeAxis(ActionType.CameraMoveBack, ActionType.CameraMoveForward) * distance);
			position += heading * Vector3.right * (keyBindingManager.getCompositeAxis(ActionType.CameraMoveLeft, ActionType.CameraMoveRight) * distance);

			place(position, yaw);
		}

		/// <summary>
		/// Puts the camera at the position, limited to the playable area and the zoom heights, with
		/// the heading given and the pitch of its height.
		/// </summary>
		private void place(Vector3 position, float yaw)
		{
			Vector3 center = TerrainGenerator.getInstance().getCenter();
			float floorHeight = TerrainGenerator.getInstance().getFloorHeight();
			position.x = Mathf.Clamp(position.x, center.x - AreaSize, center.x + AreaSize);
			position.z = Mathf.Clamp(position.z, center.z - AreaSize, center.z + AreaSize);
			position.y = Mathf.Clamp(position.y, floorHeight + MinHeight, floorHeight + MaxHeight);

			Vector3 ground;
			if(PhysicsUtil.findFloor(position, out ground, Constants.LayerMaskTerrain) && position.y < ground.y + MinGroundClearance)
			{
				position.y = ground.y + MinGroundClearance;
			}

			Transform transform = getTransform();
			transform.position = position;
			transform.rotation = Quaternion.Euler(getPitch(position.y), yaw, 0.0f);
		}

		/// <summary>
		/// The game placement with the current heading that looks at the position from the given
		/// height above it.
		/// </summary>
		private SimpleTransform getLookAtTransform(Vector3 position, float height)
		{
			float pitch = getPitch(position.y + height);
			Quaternion rotation = Quaternion.Euler(pitch, getTransform().eulerAngles.y, 0.0f);
			// Backwards along the view, far enough to end up height above the position.
			Vector3 cameraPosition = position - rotation * Vector3.forward * (height / Mathf.Sin(pitch * Mathf.PI / 180.0f));
			return new SimpleTransform(cameraPosition, rotation);
		}

		/// <summary>
		/// Moves the camera to the placement over time seconds; with no time it is put there at
		/// once.
		/// </summary>
		public void transition(SimpleTransform target, float time)
		{
			if(time > 0.0f)
			{
				mTransitionStart = new SimpleTransform(getTransform());
				mTransitionTarget = target;
				mTransitionTime = 0.0f;
				mTransitionDuration = time;
			}
			else
			{
				mTransitionTarget = null;
				target.apply(getTransform());
			}
		}

		public bool isTransitioning()
		{
			return mTransitionTarget != null;
		}

		public void setCameraTransform(SimpleTransform transform)
		{
			transform.apply(getTransform());
		}

		/// <summary>
		/// Looks down on the position from the distance and holds there until unfocus.
		/// </summary>
		public void focusOnPosition(Vector3 position, float distance)
		{
			if(mUnfocusedTransform == null)
			{
				mUnfocusedTransform = new SimpleTransform(getTransform());
			}

			SimpleTransform target = new SimpleTransform(getTransform());
			target.focusOn(position, distance);
			transition(target, FocusTime);
		}

		/// <summary>
		/// Goes back to where the camera was before focusOnPosition.
		/// </summary>
		public void unfocus()
		{
			if(mUnfocusedTransform != null)
			{
				transition(mUnfocusedTransform, FocusTime);
				mUnfocusedTransform = null;
			}
		}

		/// <summary>
		/// Slides the camera so it looks at the position, keeping its heading and height.
		/// </summary>
		public void scrollToPosition(Vector3 position)
		{
			transition(getLookAtTransform(position, Mathf.Max(getPosition().y - position.y, MinHeight)), ScrollTime);
		}

		/// <summary>
		/// Hands the camera over from the intro to the player, looking at the landed ship.
		/// </summary>
		public void lookAtColonyShip(ColonyShip ship, float time)
		{
			transition(getLookAtTransform(ship.getPosition(), GameStartHeight), time);
		}

		/// <summary>
		/// Keeps the zoom input from moving the camera, while the zoom input is used for something
		/// else.
		/// </summary>
		public void lockZoom()
		{
			mZoomLocked = true;
		}

		public void unlockZoom()
		{
			mZoomLocked = false;
		}

		/// <summary>
		/// The cinematic drives the camera until it sets null here.
		/// </summary>
		public void setCinematic(Cinematic cinematic)
		{
			mCinematic = cinematic;
		}

		public Cinematic getCinematic()
		{
			return mCinematic;
		}

		public bool isCinematic()
		{
			return mCinematic != null;
		}

		/// <summary>
		/// 2D sounds are always heard; 3D ones within their maximum distance of the camera.
		/// </summary>
		public bool isSoundInRange(SoundDefinition sound, Vector3 position)
		{
			float maxDistance = sound.getMaxDistance();
			return !sound.is3D() || (position - getPosition()).sqrMagnitude < maxDistance * maxDistance;
		}

		/// <summary>
		/// Drops any cinematic, transition, focus and zoom lock, and restores the lens.
		/// </summary>
		private void reset()
		{
			mCinematic = null;
			mTransitionTarget = null;
			mUnfocusedTransform = null;
			mZoomLocked = false;
			resetSettings();
		}

		/// <summary>
		/// Restores the lens settings cinematics change.
		/// </summary>
		public void resetSettings()
		{
			mCamera.fieldOfView = FieldOfView;
			mCamera.nearClipPlane = NearClipPlane;
		}

		public void setNearClipPlane(float distance)
		{
			mCamera.nearClipPlane = distance;
		}

		/// <summary>
		/// Small objects stop being drawn at distances scaled by the quality level.
		/// </summary>
		public void onQualityChanged()
		{
			float factor = ExtraQualitySettings.getQualityLevelSettings().LayerDistanceFactor;
			float[] distances = new float[32];
			distances[Constants.LayerResources] = Constants.RenderResourcesDistance * factor;
			distances[Constants.LayerInteriorFloors] = Constants.RenderInteriorFloorsDistance * factor;
			distances[Constants.LayerProps] = Constants.RenderPropsDistance * factor;
			distances[Constants.LayerCharacters] = Constants.RenderCharactersDistance * factor;
			distances[Constants.LayerComponents] = Constants.RenderComponentsDistance * factor;
			distances[Constants.LayerExteriorCharacters] = Constants.RenderExteriorCharactersDistance * factor;
			distances[Constants.LayerTerrainRocks] = Constants.RenderTerrainRocksDistance * factor;
			mCamera.layerCullDistances = distances;
		}

		public void setAntiAliasingEnabled(bool enabled)
		{
			QualitySettings.antiAliasing = enabled ? AntiAliasingSamples : 0;
		}

		/// <summary>
		/// In front of the logo: at the origin, looking ahead, on black.
		/// </summary>
		public void onLogoStart()
		{
			reset();
			getTransform().position = Vector3.zero;
			getTransform().rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			mCamera.backgroundColor = Color.black;
		}

		/// <summary>
		/// At the origin facing the title scene, which sways the camera from there.
		/// </summary>
		public void onTitleScene()
		{
			reset();
			getTransform().position = Vector3.zero;
			getTransform().rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}

		/// <summary>
		/// Before the colony ship exists: looking at the middle of the new terrain. The ship's
		/// intro cinematic takes over from there.
		/// </summary>
		public void onNewGame()
		{
			reset();
			Vector3 center = TerrainGenerator.getInstance().getCenter();
			center.y = TerrainGenerator.getInstance().getFloorHeight();
			setCameraTransform(getLookAtTransform(center, GameStartHeight));
		}

		/// <summary>
		/// New or loaded game ready: game lens and free zoom, keeping a running cinematic.
		/// </summary>
		public void onGameStart()
		{
			mUnfocusedTransform = null;
			mZoomLocked = false;
			resetSettings();
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			Serialization.serializeVector3(node, "position", getPosition());
			Serialization.serializeQuaternion(node, "orientation", getTransform().rotation);
		}

		public void deserialize(XmlNode node)
		{
			reset();
			getTransform().position = Serialization.deserializeVector3(node["position"]);
			getTransform().rotation = Serialization.deserializeQuaternion(node["orientation"]);
		}
	}
}
