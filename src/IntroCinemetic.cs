/*
 * Frames the colony ship from a camera that rises and closes in over the first few units of time.
 * Once the ship reports done, it waits two units, shrinks the black bars to zero, looks at the
 * ship and ends the cinematic.
 */
using UnityEngine;

namespace Planetbase
{
	public class IntroCinemetic : Cinematic
	{
		public IntroCinemetic( ColonyShip colonyShip )
		{
			mColonyShip = colonyShip;
		}

		public override float getBlackBars()
		{
			return mBlackBars;
		}

		public override void update( float timeStep )
		{
			Vector3 position = mColonyShip.getPosition();

			// Height goes from 8 below the ship to 7 above it over 3.75 units, and distance goes
			// from 70 to 45 over 6.25; the camera is kept at least 18 above the terrain.
			position.y += -8.0f + Mathf.Clamp( mTime * 4.0f, 0.0f, 15.0f );
			position = position + MathUtil.flatDirection( mColonyShip.getDirection() ) * ( 70.0f - Mathf.Clamp( mTime * 4.0f, 0.0f, 25.0f ) );

			Vector3 floorPosition;
			PhysicsUtil.findFloor( position, out floorPosition, Constants.LayerMaskTerrain );
			float minHeight = floorPosition.y + 18.0f;

			if( position.y < minHeight )
				position.y = minHeight;

			Transform cameraTransform = CameraManager.getInstance().getTransform();
			cameraTransform.position = position;
			cameraTransform.LookAt( mColonyShip.getPosition() );

			if( mColonyShip.isDone() )
			{
				if( mWaitTime > 0.0f )
					mWaitTime -= timeStep;
				else
				{
					// Bars are still exactly 1 only on the first step after the wait, so the
					// camera manager is told once to look at the ship.
					if( mBlackBars == 1.0f )
						CameraManager.getInstance().lookAtColonyShip( Ship.getFirstOfType<ColonyShip>(), 1.5f );
					
					mBlackBars -= timeStep;
					if( mBlackBars < 0.0f )
					{
						mBlackBars = 0.0f;
						onEnd();
					}
				}
			}

			mTime += timeStep;
		}

		public override float getFade()
		{
			// Fades in from 1 to 0 over the first unit of time.
			if( mTime < 1.0f )
				return 1.0f - mTime;
			else
				return 0.0f;
		}

		private void onEnd()
		{
			CameraManager.getInstance().setCinematic( null );
		}

		private float mTime = 0.0f;
		private ColonyShip mColonyShip;
		private float mWaitTime = 2.0f;
		private float mBlackBars = 1.0f;
	}
}
