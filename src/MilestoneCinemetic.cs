/*
 * Shows a milestone in a fixed sequence of 14 time units. For the first unit and after 13 it holds
 * the saved camera transform. In between, it pauses game time, renders construction tops and views
 * a point 10 above the milestone's focus module, or above the average construction position when
 * that module is missing. After 13 it unpauses and restores the tops once, and past 14 it clears
 * the cinematic.
 */
using UnityEngine;

namespace Planetbase
{
	public class MilestoneCinemetic : Cinematic
	{
		public MilestoneCinemetic( Milestone milestone, bool renderTopsState )
		{
			mMilestone = milestone;
			mRenderTopsState = renderTopsState;
			mOriginalTransform = new SimpleTransform( CameraManager.getInstance().getTransform() );
			mTargetPosition = Construction.getAveragePosition() + Vector3.up * 10.0f;
			
			ModuleType moduleType = milestone.getFocusModuleType();
			if( moduleType != null )
			{
				Module module = Module.findOfType( moduleType );
				if( module != null )
					mTargetPosition = module.getPosition() + Vector3.up * 10.0f;
			}
		}

		public override void update( float timeStep )
		{
			if( mTime >= 1.0f && mTime < 13.0f )
			{
				if( mFirstUpdate )
				{
					Singleton<TimeManager>.getInstance().pause();
					Construction.setRenderTops( true, true );
					mFirstUpdate = false;
				}

				Transform cameraTransform = CameraManager.getInstance().getTransform();
				// The camera first tries an offset of (70, 20, 70); if the ray toward the target
				// hits anything, it switches to the side with the x offset mirrored.
				Vector3 position = mTargetPosition + new Vector3( 70, 20, 70 );
				Vector3 direction = ( mTargetPosition - position ).normalized;
				float distance = ( mTargetPosition - position ).magnitude;
				if( Physics.Raycast( new Ray( position, direction ), distance ) )
					position = mTargetPosition + new Vector3( -70, 20, 70 );
				cameraTransform.position = position;
				cameraTransform.LookAt( mTargetPosition );
			}
			else
				CameraManager.getInstance().setCameraTransform( mOriginalTransform );

			mTime += timeStep;
			// mRestoredTops makes the unpause and the tops restore happen only once.
			if( mTime > 13.0f && !mRestoredTops )
			{
				Singleton<TimeManager>.getInstance().unpause();
				Construction.setRenderTops( mRenderTopsState, true );
				mRestoredTops = true;
			}

			if( mTime > TotalTime )
				onEnd();
		}
		
		public override string getText()
		{
			return mMilestone.getName();
		}

		public override string getSubText()
		{
			return mMilestone.getText();
		}

		public override float getBlackBars()
		{
			return ( mTime > 1.0f && mTime < 13.0f ) ? 1.0f : 0.0f;
		}

		public override float getFade()
		{
			// Fade peaks at times 1 and 13, when the view switches between the saved and milestone
			// cameras.
			if( mTime < 2.0f )
				return 1.0f - Mathf.Abs( 1.0f - mTime );
			else if( mTime > 12.0f )
				return 1.0f - Mathf.Abs( 13.0f - mTime );
			else
				return 0.0f;
		}

		private void onEnd()
		{
			CameraManager.getInstance().setCinematic( null );
		}

		private const float TotalTime = 14.0f;
		private bool mRenderTopsState;
		private bool mRestoredTops;
		private float mTime = 0.0f;
		private Milestone mMilestone;
		private SimpleTransform mOriginalTransform;
		private Vector3 mTargetPosition;

		private bool mFirstUpdate = true;
	}
}
