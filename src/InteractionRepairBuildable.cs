/*
 * Has a character repair an existing buildable over time. Each update passes timeStep times work
 * speed divided by the buildable's repair time to repair, and the interaction ends when repair
 * reports completion. Characters with the builder flag get a sparks emitter and a repair sound
 * loop, and any resource the character carries is dropped beside it at the start. Repair also ends
 * on a time limit, on unfitness, or at an exterior spot that isn't survivable. destroy clears the
 * loaded resource, the sparks and the sound.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Interaction of character repairing something (structure or component of the structure).
	// Different from build in that already build structures are repaired over time.
	public class InteractionRepairBuildable : InteractionBuildable
	{
		protected ParticleSystemData mSparks;
		protected int mSoundId = -1;

		public InteractionRepairBuildable()
		{
		}

		protected override void postInit()
		{
			base.postInit();
			
			// add sparks emitter (if a person is repairing)
			if(mCharacter != null && mCharacter.hasFlag(Specialization.FlagBuilder))
			{
				// Characters without the builder flag leave mSparks null, which destroy checks
				// for.
				mSparks = Singleton<ParticleManager>.getInstance().create(ResourceList.getInstance().Particles.Sparks);
				mSparks.setName("RepairBuildable Sparks");

				// initialize spark parent
				GameObject sparksObject = mSparks.getGameObject();
				// Parented to the character root first, so the last fallback keeps that parent and
				// only sets an offset.
				sparksObject.transform.SetParent(mCharacter.getTransform(), false);
				Transform anchorPoint = mCharacter.getAnchorPoint();
				Transform sparksTransform = mCharacter.getParticlePoint();
				if(sparksTransform != null)
				{
					sparksObject.transform.SetParent(sparksTransform, false);
				}
				else if(anchorPoint != null)
				{
					sparksObject.transform.SetParent(anchorPoint, false);
					sparksObject.transform.localPosition = Vector3.forward * 0.75f;
				}
				else
				{
					Debug.LogWarning("Character doesn't have anchor point for sparks: " + mCharacter.getName());
					sparksObject.transform.localPosition = Vector3.forward * 0.5f + Vector3.up;
				}
			}

			// If character was carrying something before interaction, then the resource detaches from character and plops on the ground
			Resource resource = mCharacter.getLoadedResource();
			if(resource != null)
			{
				resource.detach();
				// The resource lands 0.75 to the character's right and is dropped in the Loaded
				// state.
				resource.setPosition(mCharacter.getPosition() + mCharacter.getTransform().right * 0.75f);
				resource.setRotation(mCharacter.getRotation());
				resource.drop(Resource.State.Loaded);
			}
		}

		public override bool update(float timeStep)
		{
			Buildable buildable = mSelectable as Buildable;
			if(base.update(timeStep))
				return true;
			
			// The sound loop starts on the first update rather than in postInit, and the -1 check
			// keeps it from restarting.
			if(mCharacter.hasFlag(Specialization.FlagBuilder) && mSoundId == -1)
				mSoundId = mSelectable.playSoundLoop(SoundList.getInstance().ConstructionRepair);
			
			// Example: a character fit for critical work but not for normal work stops once mTime
			// passes 19.5; a fully fit one continues until 65; one unfit for critical work stops
			// at once.
			bool unfitForWork = mTime > 65f || !mCharacter.isFitForCriticalWork() || (!mCharacter.isFitForWork() && mTime > 19.5f);
			// The survivability check applies only to exterior buildables.
			bool outsideSurvivableArea = buildable.getBuildLocation() == Location.Exterior && !buildable.isSurvivable(mCharacter);
			if(unfitForWork || outsideSurvivableArea)
			{
				return true;
			}
			
			// At timeStep 1, work speed 2 and repair time 40, each update adds 0.05; a true result
			// means the repair is finished.
			if(buildable.repair(timeStep * mCharacter.getWorkSpeed() / buildable.getRepairTime()))
			{
				return true;
			}
			return false;
		}

		public override Transform getAnchorPoint()
		{
			ConstructionComponent component = mSelectable as ConstructionComponent;
			if(component != null)
				return component.getAnchorPoint(-1);
			return null;
		}

		public override void destroy()
		{
			base.destroy();

			// Runs after base.destroy and clears any resource still loaded on the character.
			mCharacter.destroyResource();
			
			if(mSparks != null)
			{
				Singleton<ParticleManager>.getInstance().stop(mSparks);
				mSparks = null;
			}
			
			mSelectable.stopSound(ref mSoundId);
		}

		public override string getDescription()
		{
			return base.getDescription() + StringList.get("maintaining", mSelectable.getName());
		}

		public override string getPassiveDescription()
		{
			return StringList.get("being_maintained", mCharacter.getName());
		}

		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			List<CharacterAnimation> characterAnimations = null;
			ConstructionComponent component = mSelectable as ConstructionComponent;
			if(component != null)
			{
				// Components supply their own usage animations; other buildables get the welder
				// Build animation.
				characterAnimations = component.getUsageAnimations();
			}
			else
			{
				characterAnimations = new List<CharacterAnimation>();
				characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Build, CharacterProp.Count, CharacterProp.Welder));
			}
			return characterAnimations;
		}
	};
}
