/*
 * Runs a fight between two characters, where the acting character and the selectable character
 * each attack the other. A side acts only when this interaction is that character's first
 * interaction, so a character caught in several fights attacks in just one of them. postInit
 * creates gun effects for armed sides, releases carried resources, sets an idle radius around the
 * fight and calls the music manager's onTension. Each update turns the fighters toward each other
 * and applies random health damage through updateAttack. It also plays fire or punch sounds on
 * timers, and it ends the fight when the two are more than 10 apart or either one dies. destroy
 * removes the gun effects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Interaction of character fighting back, either punching the other or aiming fire their weapon.
	public class InteractionCombat : InteractionCharacters
	{
		/// <summary>
		/// Per-side countdowns: a sound plays when one reaches zero, and it is then reset to 0.5
		/// for a shot or 1.0 for a punch. Because they start at 0, the first sound plays on the
		/// first update.
		/// </summary>
		private float mSoundTimeA;
		private float mSoundTimeB;
		
		/// <summary>
		/// Null unless that side is armed and this interaction is its first interaction.
		/// </summary>
		protected GameObject mParticlesA;
		protected GameObject mParticlesB;
		protected ParticleSystem mParticleSystemA;
		protected ParticleSystem mParticleSystemB;

		public InteractionCombat()
		{
		}

		protected override void postInit()
		{
			base.postInit();
			
			// Precondition: mSelectable must be a Character, since the result is dereferenced
			// without a null check.
			Character character = mSelectable as Character;
			
			// initParticles compares against getFirstInteraction, so it runs after base.postInit
			// has added this interaction to both characters.
			mParticlesA = initParticles(mCharacter);
			if(mParticlesA != null)
				mParticleSystemA = mParticlesA.GetComponentInChildren<ParticleSystem>();
			
			mParticlesB = initParticles(character);
			if(mParticlesB != null)
				mParticleSystemB = mParticlesB.GetComponentInChildren<ParticleSystem>();
			
			// Any resource either fighter carries is released in the Idle state.
			if(mCharacter.isLoaded())
				mCharacter.unloadResource(Resource.State.Idle);
			if(character.isLoaded())
				character.unloadResource(Resource.State.Idle);
			
			// scare away other characters in radius
			Human.setIdleRadius(mCharacter.getPosition(), 15.0f);
			Singleton<MusicManager>.getInstance().onTension();
		}
		
		private GameObject initParticles(Character character)
		{
			// Only the interaction that drives this character's attacks gets a gun effect; unarmed
			// characters, or ones whose first interaction is another, get null.
			if(character.hasStatusFlag(Character.StatusFlagArmed) && this == character.getFirstInteraction())
			{
				GameObject particles = Object.Instantiate(ResourceList.getInstance().Particles.Gun);
				// The effect is parented to the prop's tagged AnchorPoint with its local values
				// kept, so it follows the weapon.
				Transform weaponAnchor = character.getProp().findTaggedObject("AnchorPoint").transform;
				particles.transform.SetParent(weaponAnchor, false);
				particles.name = "Gun Particles";
				return particles;
			}
			return null;
		}

		public override bool update(float timeStep)
		{
			if(base.update(timeStep))
				return true;
			
			Character character = mSelectable as Character;
			// The distance computed here drives the break-off check, the particle lifetime and the
			// punch range.
			Vector3 foeVector = mCharacter.getPosition() - character.getPosition();
			float distance = foeVector.magnitude;
			
			// combat ends once the characters are too far apart
			// only the first of the interactions should control actual fighting, otherwise multiple attackers/foes issue punches/shoots simultaneously
			if(distance > 10)
				return true;
			
			// ATTACK 1
			if(this == mCharacter.getFirstInteraction())
			{
				if(mParticleSystemA != null)
					mParticleSystemA.startLifetime = (distance - 1) / mParticleSystemA.startSpeed;
				if(mParticlesA != null)
					mParticlesA.transform.rotation = mCharacter.getRotation();
				
				// turn towards
				mCharacter.lookAt(character.getPosition());
				
				// A true result means the foe's health indicator ran out, which ends the fight at
				// once.
				if(updateAttack(mCharacter, character, timeStep, distance))
					return true;
				
				mSoundTimeA -= timeStep;
				if(mSoundTimeA <= 0)
				{
					if(mCharacter.hasStatusFlag(Character.StatusFlagArmed))
					{
						mCharacter.playSound(SoundList.getInstance().CharacterFire);
						mSoundTimeA = 0.5f;
					}
					else
					{
						mCharacter.playSound(SoundList.getInstance().CharacterPunch);
						mSoundTimeA = 1.0f;
					}
				}
			}
			
			// ATTACK 2
			if(this == character.getFirstInteraction())
			{
				// Mirrors the first side with the roles swapped; both blocks run in the same
				// update when this is the first interaction for both characters.
				if(mParticleSystemB != null)
					mParticleSystemB.startLifetime = (distance - 1) / mParticleSystemB.startSpeed;
				if(mParticlesB != null)
					mParticlesB.transform.rotation = character.getRotation();
				
				character.lookAt(mCharacter.getPosition());
				
				if(updateAttack(character, mCharacter, timeStep, distance))
					return true;
				
				mSoundTimeB -= timeStep;
				if(mSoundTimeB <= 0)
				{
					if(character.hasStatusFlag(Character.StatusFlagArmed))
					{
						character.playSound(SoundList.getInstance().CharacterFire);
						mSoundTimeB = 0.5f;
					}
					else
					{
						character.playSound(SoundList.getInstance().CharacterPunch);
						mSoundTimeB = 1.0f;
					}
				}
			}
			
			// Ends the fight if either character is dead after this step's attacks.
			return mCharacter.isDead() || character.isDead();
		}
		
		/// <summary>
		/// Applies one step of damage from characterA to characterB. Armed attackers hit at any
		/// range within the fight, unarmed ones only within 1.5. At timeStep 1 a shot removes 0.1
		/// to 0.2 health, or 0.08 to 0.16 for Security, and a punch removes 0.05 to 0.1. Each hit
		/// first sets the combat wounds condition.
		/// </summary>
		private static bool updateAttack(Character characterA, Character characterB, float timeStep, float distance)
		{
			// attack, provided character is still alive
			if(!characterB.isDead())
			{
				if(characterA.hasStatusFlag(Character.StatusFlagArmed))
				{
					// shooting someone hurts, some specializations take less damage
					float damageFactor = characterB.getSpecialization().hasFlag(Specialization.FlagSecurity) ? 0.8f : 1.0f;

					characterB.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionCombatWounds>());
					if (characterB.decayIndicator(CharacterIndicator.Health, Random.Range(timeStep * 0.1f, timeStep * 0.2f) * damageFactor))
						return true;
				}
				else if (distance < 1.5f)
				{
					// Punching hurts, too, but a bit less
					characterB.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionCombatWounds>());
					if (characterB.decayIndicator(CharacterIndicator.Health, Random.Range(timeStep * 0.05f, timeStep * 0.1f)))
						return true;
				}
			}
			return false;
		}


		public override string getDescription()
		{
			return base.getDescription() + StringList.get("shooting", mSelectable.getName());
		}

		public override string getPassiveDescription()
		{
			return base.getDescription() + StringList.get("fighting");
		}

		public override void destroy()
		{
			base.destroy();
			
			// Runs after base.destroy unregisters the interaction; nulling the fields makes a
			// repeated call skip these blocks.
			if(mParticlesA != null)
			{
				Object.Destroy(mParticlesA);
				mParticlesA = null;
			}
			if(mParticlesB != null)
			{
				Object.Destroy(mParticlesB);
				mParticlesB = null;
			}
		}

		/// <summary>
		/// Armed characters shoot. Unarmed ones get Fight only within 1.5 of the foe, and any other
		/// case falls back to Hit.
		/// </summary>
		public override List<CharacterAnimation> getCharacterAnimations(Character character)
		{
			List<CharacterAnimation> characterAnimations = new List<CharacterAnimation>();
			
			if(character.hasStatusFlag(Character.StatusFlagArmed))
			{
				characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Shoot, CharacterProp.Count, CharacterProp.Gun));
			}
			else
			{
				Character selectableCharacter = mSelectable as Character;
				if(selectableCharacter != null)
				{
					// distance from foe
					float distance = (mCharacter.getPosition() - selectableCharacter.getPosition()).magnitude;
					if(distance < 1.5f)
						characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Fight, 1.0f));
				}
			}

			if(characterAnimations.Count == 0)
				characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Hit, 1.0f));
			return characterAnimations;
		}
	};
}
