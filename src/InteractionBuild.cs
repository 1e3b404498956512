/*
 * Drives a character building a Buildable. On each update it moves the character toward the spot
 * the buildable gives, and once the character is close enough and facing the right way it advances
 * construction, scaled by the character's work speed. A Building/Walking state records which
 * animation, sound loop and sparks emission were last started, so they are switched only on
 * transitions. postInit starts building on the buildable and attaches a disabled sparks emitter to
 * the character. destroy stops the sound and releases the emitter. A true result from update makes
 * the base updateAll destroy the interaction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Interaction of character building something (structure or component of the structure).
	public class InteractionBuild : InteractionBuildable
	{
		/// <summary>
		/// The character must be nearer than this to the build target, and also face it within
		/// BuildCosAngle, before building advances; beyond it the character walks.
		/// </summary>
		private const float BuildDistance = 0.25f;
		/// <summary>
		/// Walking distance per unit of timeStep, capped at the remaining distance: at timeStep 0.1
		/// the character moves at most 0.4.
		/// </summary>
		private const float MoveSpeed = 4.0f; // increased character movement speed
		/// <summary>
		/// Compared with the dot product of the character's direction and the target direction; a
		/// value nearer 1 demands tighter facing.
		/// </summary>
		private const float BuildCosAngle = 0.9961946f; // ~5 deg

		/// <summary>
		/// Invalid is the first member and so the default of mState, which makes the first update
		/// count as a transition and set up animation, sparks and sound.
		/// </summary>
		protected enum State
		{
			Invalid,
			Building,
			Walking
		};
		
		protected State mState;
		protected ParticleSystemData mSparks;
		/// <summary>
		/// -1 means no construction sound loop is playing; the Walking transition resets it to
		/// this.
		/// </summary>
		protected int mSoundId = -1;

		public InteractionBuild()
		{
		}

		protected override void postInit()
		{
			// Registers the interaction with the character, the buildable and the global list
			// before the buildable starts building.
			base.postInit();
			
			((Buildable)mSelectable).startBuilding();
			
			// Add sparks emitter
			mSparks = Singleton<ParticleManager>.getInstance().create(ResourceList.getInstance().Particles.Sparks);
			mSparks.setName("Build Sparks");

			// initialize spark parent
			Transform anchorPoint = mCharacter.getAnchorPoint();
			Transform sparksTransform = mCharacter.getParticlePoint();
			GameObject sparksGameObject = mSparks.getGameObject();
			// Sparks go on the character's particle point if it has one, else 0.75 forward of the
			// anchor point, else on the root transform with a warning.
			if(sparksTransform != null)
			{
				sparksGameObject.transform.SetParent(sparksTransform, false);
			}
			else if(anchorPoint != null)
			{
				// With worldPositionStays false, this local offset is kept after reparenting.
				sparksGameObject.transform.localPosition = Vector3.forward * 0.75f;
				sparksGameObject.transform.SetParent(anchorPoint, false);
			}
			else
			{
				Debug.LogWarning("Character doesn't have anchor point for sparks: " + mCharacter.getName());
				sparksGameObject.transform.SetParent(mCharacter.getTransform(), false);
				sparksGameObject.transform.localPosition = Vector3.forward * 0.5f + Vector3.up;
			}
			// Emission stays off until update enters the Building state.
			mSparks.setEmissionEnabled(false);
		}

		public override void destroy()
		{
			mSelectable.stopSound(ref mSoundId);
			
			base.destroy();

			if(mSparks != null)
			{
				// Nulling the emitter makes a repeated destroy skip this block.
				Singleton<ParticleManager>.getInstance().stop(mSparks);
				mSparks = null;
			}
		}

		public override bool update(float timeStep)
		{
			// Base update advances mTime and ends when the character or the buildable is gone.
			if(base.update(timeStep))
				return true;
			
			Buildable buildable = mSelectable as Buildable;
			Vector3 targetDirection;
			// Returns where to stand, and through the out parameter which way to face there.
			Vector3 buildTarget = buildable.getBuildTarget(mCharacter.getPosition(), out targetDirection);
			float distance = (mCharacter.getPosition() - buildTarget).magnitude;
			float cosAngle = Vector3.Dot(mCharacter.getDirection(), targetDirection);
			
			// Example: distance 0.1 with cosAngle 0.999 builds; distance 0.1 with cosAngle 0.9
			// only rotates; distance 0.3 walks whatever the facing.
			if(distance < BuildDistance && cosAngle > BuildCosAngle)
			{
				// if character is close enough to the build target, then continue building
				mCharacter.setPosition(buildTarget);

				// At timeStep 0.5 and work speed 1.2, updateBuild receives 0.6; a true result
				// means the buildable is finished.
				if(buildable.updateBuild(timeStep * mCharacter.getWorkSpeed()))
				{
					// The condensed category depends on whether a component or a whole structure
					// was completed.
					Message message = new Message(StringList.get("message_structure_completed", buildable.getName()), ResourceList.StaticIcons.Build, buildable, 0);
					if(buildable is ConstructionComponent)
						message.setCondensedMessage(Message.ComponentsBuilt);
					else
						message.setCondensedMessage(Message.StructuresBuilt);
					Singleton<MessageLog>.getInstance().addMessage(message);
					return true; // build target completed
				}
				else if(mState != State.Building)
				{
					// Entering Building starts the sound loop, the sparks and the looping welder
					// animation once, not on every frame.
					mSoundId = mSelectable.playSoundLoop(SoundList.getInstance().ConstructionProcess);
					mSparks.setEmissionEnabled(true);
					mCharacter.playAnimation(new CharacterAnimation(CharacterAnimationType.Build, CharacterProp.Count, CharacterProp.Welder), WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
				}
				// Set after the checks so that the next frame sees no transition.
				mState = State.Building;
			}
			else
			{
				// character needs to move closer to the build target or rotate directly at it
				if(distance > BuildDistance)
				{
					Vector3 move = (buildTarget - mCharacter.getPosition()).normalized;
					// The character turns in place until nearly aligned with the move direction
					// and only then steps, so it never slides sideways.
					if(Vector3.Dot(mCharacter.getDirection(), move) < 0.9998476f) // ~ 1 deg
					{
						// Turns at most 2π radians per unit of timeStep.
						mCharacter.setDirection(Vector3.RotateTowards(mCharacter.getDirection(), move, timeStep * Mathf.PI * 2.0f, 1.0f));
					}
					else
					{
						mCharacter.setDirection(move);
						// Capping prevents overshoot: with 0.1 left and a 0.4 step it moves only
						// 0.1.
						float moveDistance = Mathf.Min(distance, MoveSpeed * timeStep);
						mCharacter.setPosition(mCharacter.getPosition() + mCharacter.getDirection() * moveDistance);
					}
				}
				else if(cosAngle < BuildCosAngle) /// if character is within build target distance, then just rotate, until facing target
				{
					mCharacter.setDirection(Vector3.RotateTowards(mCharacter.getDirection(), targetDirection, timeStep * Mathf.PI * 2.0f, 1.0f));
				}
				// Entering Walking turns the sparks off, starts the walk animation and stops any
				// sound loop, marking it -1 so the next Building transition restarts it.
				if(mState != State.Walking)
				{
					mSparks.setEmissionEnabled(false);
					mCharacter.playAnimation(new CharacterAnimation(CharacterAnimationType.Walk, 1.0f), WrapMode.Loop, CharacterAnimation.PlayMode.CrossFade);
					if(mSoundId != -1)
					{
						Singleton<AudioPlayer>.getInstance().stopSound(mSoundId);
						mSoundId = -1;
					}
				}
				mState = State.Walking;
			}
			return false;
		}

		public override string getDescription()
		{
			return base.getDescription() + StringList.get("building", mSelectable.getName());
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			// handled in update
			return null;
		}
	};
}
