/*
 * Runs a close-up camera sequence on a selected character or module. During the first unit of time
 * and the last one, it holds the camera at the transform saved at construction. In between, it
 * either trails the character or places the camera at the module's own camera point with a look
 * offset the player controls. The end time is unbounded until finish sets it two units ahead.
 * fixedUpdate advances the clock and restores tops rendering and reflections near the end, and
 * onEnd reactivates hidden walls and clears the camera manager's cinematic.
 */
using UnityEngine;

namespace Planetbase
{
	public class CloseCameraCinematic : Cinematic
	{
		/// <summary>
		/// Saves the camera transform to return to, clears the selection and moves the near clip
		/// plane to 0.2 for close framing.
		/// </summary>
		public CloseCameraCinematic( Selectable selectable, bool renderTopsState )
		{
			mSelectable = selectable;
			mRenderTopsState = renderTopsState;
			mOriginalTransform = new SimpleTransform( CameraManager.getInstance().getTransform() );
			Selection.clear();
			CameraManager.getInstance().setNearClipPlane( 0.2f );
		}

		public override void fixedUpdate( float timeStep )
		{
			Character character = mSelectable as Character;
			Module module = mSelectable as Module;

			// Close-up window is [1, total - 1); until finish is called total is float.MaxValue,
			// so the window stays open.
			if( mTime >= 1.0f && mTime < mTotalTime - 1.0f )
			{
				// On the first close-up step, tops are forced on and the reflection cubemap is
				// disabled. mFirstUpdate is cleared only after updateCharacter, because that
				// method also uses it to snap the camera into place.
				if( mFirstUpdate )
				{
					Construction.setRenderTops( true, true );
					Singleton<EnvironmentManager>.getInstance().setReflectionCubemapEnabled( false );
				}

				if( character != null )
					updateCharacter( character, timeStep );
				else if( module != null )
					updateModule( module, timeStep );

				if( mFirstUpdate )
					mFirstUpdate = false;
			}
			else
			{
				CameraManager.getInstance().resetSettings();
				CameraManager.getInstance().setCameraTransform( mOriginalTransform );
			}

			// Runs once in the final unit, putting tops back to the state passed to the
			// constructor and re-enabling reflections.
			if( mTime > mTotalTime - 1.0f && !mRestoredTops )
			{
				Construction.setRenderTops( mRenderTopsState, true );
				Singleton<EnvironmentManager>.getInstance().setReflectionCubemapEnabled( true );
				mRestoredTops = true;
			}
			// The clock advances after the checks; onEnd fires on the first step past the total.
			mTime += timeStep;

			if( mTime > mTotalTime )
				onEnd();
		}

		/// <summary>
		/// Target point is at character height, 0.7 behind, shifted sideways by a quarter of the
		/// yaw change since the last step, clamped to ±0.5. For example, a turn from 90 to 91
		/// degrees gives -0.25, shifting 0.25 to the left. The camera moves 10% of the way each
		/// step and turns toward a point at 85% of the height at up to 120 degrees per unit of
		/// time.
		/// </summary>
		public void updateCharacter( Character character, float timeStep )
		{
			Transform cameraTransform = CameraManager.getInstance().getTransform();
			Transform characterTransform = character.getTransform();
			
			float rotation = character.getRotation().eulerAngles.y;

			float rotX = Mathf.Clamp( ( mLastRotation - rotation ) * 0.25f, -0.5f, 0.5f );
			Vector3 position = characterTransform.position + Vector3.up * character.getHeight() - characterTransform.forward * 0.7f + rotX * characterTransform.right;

			if( mFirstUpdate )
			{
				cameraTransform.position = position;
				cameraTransform.rotation = characterTransform.rotation;
				mLastRotation = rotation;
			}

			cameraTransform.position = Vector3.Lerp( cameraTransform.position, position, 0.1f );

			Vector3 direction = ( ( characterTransform.position + Vector3.up * ( character.getHeight() * 0.85f ) ) - cameraTransform.transform.position ).normalized;
			cameraTransform.transform.rotation = Quaternion.RotateTowards( cameraTransform.transform.rotation, Quaternion.LookRotation( direction ), ( timeStep * 120 ) );
		
			mLastRotation = rotation;
		}

		/// <summary>
		/// Each step, the mouse within 10 pixels of a screen edge adds 0.75 degrees on one axis,
		/// and the horizontal edges take priority. The keyboard axes add up to 0.75 more, and both
		/// angles are then clamped to ±30.
		/// </summary>
		public void updateModule( Module module, float timeStep )
		{
			GameObject cameraObject = module.getModuleCamera();
			if( cameraObject != null )
			{
				// Camera rotation
				float rotationIncrement = 0.75f;
				if( Input.mousePosition.x < 10.0f )
					mRotationAngle.y -= rotationIncrement;
				else if( Input.mousePosition.x > Screen.width - 10.0f )
					mRotationAngle.y += rotationIncrement;
				else if( Input.mousePosition.y < 10.0f )
					mRotationAngle.x += rotationIncrement;
				else if( Input.mousePosition.y > Screen.height - 10.0f )
					mRotationAngle.x -= rotationIncrement;
				KeyBindingManager keyBindingManager = Singleton<KeyBindingManager>.getInstance();
				mRotationAngle.y += Mathf.Clamp( keyBindingManager.getCompositeAxis( ActionType.CameraMoveLeft, ActionType.CameraMoveRight ), -rotationIncrement, rotationIncrement );
				mRotationAngle.x -= Mathf.Clamp( keyBindingManager.getCompositeAxis( ActionType.CameraMoveBack, ActionType.CameraMoveForward ), -rotationIncrement, rotationIncrement );

				const float RotationLimit = 30.0f;
				mRotationAngle.x = Mathf.Clamp( mRotationAngle.x, -RotationLimit, RotationLimit );
				mRotationAngle.y = Mathf.Clamp( mRotationAngle.y, -RotationLimit, RotationLimit );

				updateModuleRotation( module, timeStep );

				// Nearby walls are hidden on every step; onEnd makes them active again.
				setNearWallComponentsActive( module, false );
			}
		}
		
		/// <summary>
		/// Only walls whose state differs from the requested one and that lie within 4 units of the
		/// module camera are toggled.
		/// </summary>
		private void setNearWallComponentsActive( Module module, bool active )
		{
			GameObject cameraObject = module.getModuleCamera();
			if( cameraObject != null )
			{
				for( int i = 0; i < module.getComponentCount(); i++ )
				{
					ConstructionComponent component = module.getComponent( i );
					if( component.hasFlag( ConstructionComponent.Flags.Wall ) && component.getGameObject().activeSelf != active )
					{
						float distance = ( component.getPosition() - cameraObject.transform.position ).magnitude;
						if( distance < 4.0f )
							component.getGameObject().SetActive( active );	
					}
				}
			}
		}

		/// <summary>
		/// The camera is reset to the module camera's transform each step before rotating, so
		/// mRotationAngle acts as an absolute offset. Yaw turns about the world up axis and pitch
		/// about the camera's own x axis.
		/// </summary>
		private void updateModuleRotation( Module module, float timeStep )
		{
			Transform cameraTransform = CameraManager.getInstance().getTransform();
			GameObject cameraObject = module.getModuleCamera();
			cameraTransform.position = cameraObject.transform.position;
			cameraTransform.rotation = cameraObject.transform.rotation;

			cameraTransform.Rotate( new Vector3( 0, mRotationAngle.y, 0 ), Space.World );
			cameraTransform.Rotate( new Vector3( mRotationAngle.x, 0, 0 ), Space.Self );
		}

        /// <summary>
        /// Never moves an earlier end later. For example, at time 5 the total becomes 7: the bars
        /// drop and the camera returns at 6, and the fade ends at 7.
        /// </summary>
        public void finish()
        {
			mTotalTime = Mathf.Min( mTime + 2.0f, mTotalTime );
        }

		public override string getText()
		{
			return mSelectable.getName();
		}

		public override string getSubText()
		{
			return mSelectable.getDescription();
		}

		public override float getBlackBars()
		{
			return ( mTime > 1.0f && mTime < mTotalTime - 1.0f ) ? 1.0f : 0.0f;
		}

		/// <summary>
		/// Triangular fade that peaks at time 1 and at total - 1 and is 0 two units either side of
		/// them. Those peaks match the moments the camera switches between the saved and close-up
		/// views.
		/// </summary>
		public override float getFade()
		{
			if( mTime < 2.0f )
				return 1.0f - Mathf.Abs( 1.0f - mTime );

			if( mTime > mTotalTime - 2.0f )
				return 1.0f - Mathf.Abs( ( mTotalTime - 1.0f ) - mTime );

			return 0.0f;
		}
		
		private void onEnd()
		{
			Module module = mSelectable as Module;
			if( module != null )
				setNearWallComponentsActive( module, true );

			CameraManager.getInstance().setCinematic( null );
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}
		
		private bool mRenderTopsState;
		private bool mRestoredTops;
		private float mTime;
		/// <summary>
		/// Stays at float.MaxValue until finish sets a real end.
		/// </summary>
		private float mTotalTime = float.MaxValue;
		private Selectable mSelectable;
		private SimpleTransform mTargetTransform;
		private SimpleTransform mOriginalTransform;
		
		private Vector2 mRotationAngle = Vector2.zero;
		private float mLastRotation; // For camera rotation effect

		private bool mFirstUpdate = true;
	}
}
