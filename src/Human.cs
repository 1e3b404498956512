/*
 * Models the survival state and appearance of a colonist or guest on top of Character. The
 * constructor builds six vital indicators, and init rolls gender, doctor status, name and head,
 * skin and hair indexes; serialize and deserialize persist these along with an optional owned
 * visitor ship and condition. tick drains water, food, sleep, morale and oxygen, then
 * updateConciousness and updateHealth turn extreme lows into KO, death, decay, recovery or
 * contagion. update applies storm, solar flare and room oxygen effects. At most one Condition is
 * held, with its description item and sign kept in step by initCondition and clearCondition.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// The common base class for Colonists and Guests.
	/// </summary>
	public abstract class Human : Character
	{
		public enum Gender
		{
			Male,
			Female,
			Unknown
		}
		
		Condition mCondition;
		VisitorShip mOwnedShip;
		Gender mGender;
		bool mDoctor;
		/// <summary>
		/// Grows by timeStep in every tick and only returns to zero through
		/// clearTimeSinceRageDecision.
		/// </summary>
		float mTimeSinceRageDecision;
		int mBasicMealCount;  // How many basic meals have been eaten without able nutrition/advanced_nutrition meals.
		/// <summary>
		/// Indexes into the specialization's head list, and into the skin and hair color arrays of
		/// that head's ethnic parameters. They are rolled in init or debugRandomizeHeads and passed
		/// to every model builder in createModel.
		/// </summary>
		int mHeadIndex;
		int mSkinColorIndex;
		int mHairColorIndex;
		/// <summary>
		/// Set to 3600 only on a human who has just infected another. tick counts it down and
		/// clamps it at zero, and while it is above zero updateHealth skips the spreading step.
		/// </summary>
		float mInmunityToContagionTime;  // Time until can get the contagious disease again after being cured from some disease
		
		//---------------------------------------------------------------------
		
		public Human()
		{
			// Each indicator is stored at the slot given by its CharacterIndicator value, which
			// the rest of the class uses through getIndicator.
			Indicator health = new Indicator( StringList.get( "health" ), ResourceList.StaticIcons.Health, IndicatorType.Normal, 1.0f, 1.0f, SignType.Health );
			health.setLevels( 0.1f, 0.5f, 0.7f, 0.8f );
			health.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Health] = health;
			
			Indicator morale = new Indicator( StringList.get( "morale" ), ResourceList.StaticIcons.Morale, IndicatorType.Normal, 1.0f, 1.0f, SignType.Morale );
			morale.setLevels( 0.1f, 0.5f, 0.7f, 0.8f );
			morale.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Morale] = morale;

			Indicator nutrition = new Indicator( StringList.get( "nutrition" ), ResourceList.StaticIcons.Food, IndicatorType.Normal, 1.0f, 1.0f, SignType.Food );
			nutrition.setLevels( 0.1f, 0.4f, 0.6f, 0.7f );
			nutrition.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Nutrition] = nutrition;
			
			Indicator hydration = new Indicator( StringList.get( "hydration" ), ResourceList.StaticIcons.Water, IndicatorType.Normal, 1.0f, 1.0f, SignType.Water );
			hydration.setLevels( 0.1f, 0.4f, 0.6f, 0.7f );
			hydration.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Hydration] = hydration;
			
			Indicator sleep = new Indicator( StringList.get( "sleep" ), ResourceList.StaticIcons.Sleep, IndicatorType.Normal, 1.0f, 1.0f, SignType.Sleep );
			sleep.setLevels( 0.1f, 0.5f, 0.7f, 0.8f );
			sleep.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Sleep] = sleep;

			Indicator oxygen = new Indicator( StringList.get( "oxygen" ), ResourceList.StaticIcons.Oxygen, IndicatorType.Normal, 1.0f, 1.0f, SignType.Oxygen );
			// Oxygen gets the lowest thresholds of the six. Nutrition and hydration share a lower
			// set than health, morale and sleep.
			oxygen.setLevels( 0.1f, 0.3f, 0.4f, 0.5f );
			oxygen.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Oxygen] = oxygen;
		}
		
		/// <summary>
		/// Returns the reference height of the character: 0.5 while the Die or Sleep animation
		/// plays, otherwise 1.75.
		/// </summary>
		public override float getHeight()
		{
			if( mCurrentAnimation != null )
			{
				// KO animation is that person is near the heights plane
				if( mCurrentAnimation.getAnimationType() == CharacterAnimationType.Die || mCurrentAnimation.getAnimationType() == CharacterAnimationType.Sleep )
				{
					return 0.5f;
				}
			}
			
			return 1.75f;
		}
		
		protected override void init( Specialization specialization, Vector3 position, Location location )
		{
			base.init( specialization, position, location );
			
			// Range(0, 5) on ints yields 0 to 4, so values 0 and 1 give Female: a 2 in 5 chance.
			// Unknown is never rolled here.
			mGender = UnityEngine.Random.Range( 0, 5 ) <= 1 ? Gender.Female : Gender.Male;  // More males than females
			mSpecialization = specialization;
			
			// Workers never become doctors, so mDoctor stays false for them. Any other
			// specialization gets a 1 in 4 chance from Range(0, 4) == 0.
			if( mSpecialization != TypeList<Specialization,SpecializationList>.find<Planetbase.Worker>() )
			{
				mDoctor = UnityEngine.Random.Range( 0, 4 ) == 0;
			}

			// The doctor flag must be rolled first, since the generated name gets a title from it.
			mName = NameGenerator.getInstance().generate( mGender, mDoctor );
			mHeadIndex = UnityEngine.Random.Range( 0, specialization.getHeadCount( mGender ) );
			// With no ethnic parameters for this gender and head, the skin and hair indexes keep
			// their current values.
			EthnicParameters ethnicParameters = mSpecialization.getEthnicParameters( mGender, mHeadIndex );
			if( ethnicParameters != null )
			{
				mSkinColorIndex = UnityEngine.Random.Range( 0, ethnicParameters.SkinColors.Length );
				mHairColorIndex = UnityEngine.Random.Range( 0, ethnicParameters.HairColors.Length );
			}
		}
		
		protected override void postInit()
		{
			base.postInit();
			
			// deserialize only fills mCondition. When a condition is already present at this
			// point, initCondition adds its description item and sign.
			if( mCondition != null )
			{
				initCondition();
			}
		}
		
		public override void destroy()
		{
			// The owned ship is told that this visitor returned before the base teardown runs.
			if( mOwnedShip != null )
			{
				mOwnedShip.onVisitorReturned( this );
			}
			
			base.destroy();
		}

		public override string getSubtitle()
		{
			return mSpecialization.getName( mGender );
		}
		
		protected override void serialize( XmlNode parent, string name )
		{
			base.serialize( parent, name );
			
			// Relies on base.serialize having appended this character's node as the last child of
			// parent, so the fields below land in that node.
			XmlNode node = parent.LastChild;

			Serialization.serializeInt( node, "gender", (int)mGender );
			Serialization.serializeInt( node, "basic-meal-count", mBasicMealCount );
			Serialization.serializeInt( node, "head-index", mHeadIndex );
			Serialization.serializeInt( node, "skin-color-index", mSkinColorIndex );
			Serialization.serializeInt( node, "hair-color-index", mHairColorIndex );
			Serialization.serializeBool( node, "doctor", mDoctor );
			Serialization.serializeFloat( node, "inmunity-to-contagion-time", mInmunityToContagionTime );
			
			// Both the ship id and the condition are optional children, and deserialize checks for
			// each one.
			if( mOwnedShip != null )
			{
				Serialization.serializeInt( node, "owned-ship-id", mOwnedShip.getId() );
			}

			if( mCondition != null )
			{
				mCondition.serialize( node, "condition" );
			}
		}
		
		protected override void deserialize( XmlNode node )
		{
			base.deserialize( node );
			
			mGender = (Gender)Serialization.deserializeInt( node["gender"] );
			mBasicMealCount = Serialization.deserializeInt( node["basic-meal-count"] );
			mHeadIndex = Serialization.deserializeInt( node["head-index"] );
			mSkinColorIndex = Serialization.deserializeInt( node["skin-color-index"] );
			mHairColorIndex = Serialization.deserializeInt( node["hair-color-index"] );
			mInmunityToContagionTime = Serialization.deserializeFloat( node["inmunity-to-contagion-time"] );
			mDoctor = Serialization.deserializeBool( node["doctor"] );
			
			// With no owned-ship-id child, mOwnedShip is left as is. An id whose ship can't be
			// found only logs a warning and leaves it null; updateOwnedShip may later reassign
			// visitors. The direct cast throws if the id belongs to a ship that is not a
			// VisitorShip.
			XmlNode ownedShipIdNode = node["owned-ship-id"];
			if( ownedShipIdNode != null )
			{
				int ownedShipId = Serialization.deserializeInt( ownedShipIdNode );
				mOwnedShip = (VisitorShip)Ship.find( ownedShipId );
				if( mOwnedShip == null )
				{
					Debug.LogWarning( "No owned ship found for " + getName() + ": " + ownedShipId );
				}
			}

			XmlNode conditionNode = node["condition"];
			if( conditionNode != null )
			{
				mCondition = Condition.create( conditionNode );
			}
		}
		
		public override void update( float timeStep )
		{
			base.update( timeStep );
			
			// The room loses 1 unit of oxygen per second for each human inside, so crowded rooms
			// drain faster.
			if( mCurrentConstruction != null )
			{
				// Loss of oxygen by many humans in the same place
				mCurrentConstruction.decreaseOxygen( 1.0f * timeStep );
			}
			
			Disaster stormInProgress = Singleton<DisasterManager>.getInstance().getStormInProgress();
			if( stormInProgress != null && !isProtected() )
			{
				// Scaled by storm intensity: at intensity 0.5 a full health bar lasts 480 seconds,
				// and at intensity 1 it lasts 240.
				float healthLoss = timeStep / 240.0f;  // Max 4 minutes to die unprotected
				healthLoss *= stormInProgress.getIntensity();
				decayIndicator( CharacterIndicator.Health, healthLoss );
			}

			SolarFlare solarFlare = Singleton<DisasterManager>.getInstance().getSolarFlare();
			// Only flares above intensity 0.5 matter. Health first drops at 1/30 per second until
			// it is low, then radiation becomes the condition. setCondition is skipped when
			// radiation is already present, so its progress isn't restarted.
			if( solarFlare.isInProgress() && solarFlare.getIntensity() > 0.5f && !isProtected() )
			{
				// Special case where only worse condition is update
				if( isIndicatorLow( CharacterIndicator.Health ) )
				{
					Condition currentCondition = getCondition();
					ConditionType conditionType = TypeList<ConditionType,ConditionTypeList>.find<ConditionRadiation>();
					if( currentCondition == null || currentCondition.getConditionType() != conditionType )
					{
						setCondition( conditionType );
					}
				}
				else
				{
					decayIndicator( CharacterIndicator.Health, timeStep / 30.0f );  // Murder by radiation
				}
			}
		}

		public override void tick( float timeStep )
		{
			base.tick( timeStep );
			
			mTimeSinceRageDecision += timeStep;
			
			ConstructionComponent targetComponent = getTargetComponent();
			
			// For the first 120 seconds of game time, hydration, nutrition and sleep don't drain.
			// They also don't drain during a restore-status interaction, found by reading
			// mInteractions[0], so the Interacting state is taken to come with at least one
			// interaction.
			if( Singleton<Colony>.getInstance().getGameTime() > 120.0 )
			{
				if( mState != State.Interacting || !mInteractions[0].isRestoreStatusInteraction() )
				{
					updateIndicator( getIndicator( CharacterIndicator.Hydration ), timeStep / 1200.0f, SignType.Water ); // 20 min to die without water
					updateIndicator( getIndicator( CharacterIndicator.Nutrition ), timeStep / 1200.0f, SignType.Food ); // 20 min to die hungry
					updateIndicator( getIndicator( CharacterIndicator.Sleep     ), timeStep / 1800.0f, SignType.Sleep ); // 30 min to die tired
				}
			}

			// A target component whose morale recovery time is zero or less counts as
			// non-restoring, so working there costs morale.
			if( mState == State.Interacting && targetComponent != null && targetComponent.getComponentType().getStatusRecoveryTime( CharacterIndicator.Morale ) <= 0.0f )
			{
				// Any interactions except morale restoring ones decay morale
				decayMorale( timeStep / 720.0f ); // 12 min to lose all morale
			}

			// Walking while carrying a resource also drains morale at the same base rate.
			if( isLoaded() && mState == State.Walking )
			{
				decayMorale( timeStep / 720.0f ); // 12 min to lose all morale
			}

			Indicator oxygen = getIndicator( CharacterIndicator.Oxygen );

			// Bug in old versions can cause the oxygen to be below the min value
			if( !oxygen.isValidValue() )
			{
				// An out-of-range oxygen value is reset to full before any oxygen logic runs.
				oxygen.setValue( 1.0f );
			}
			
			// Oxygen indicator
			if( mLocation == Location.Exterior )
			{
				// Outside, oxygen drains over 8 minutes, but not while any interaction is active.
				if( !anyInteractions() ) // Not decay when inside some interaction
				{
					updateIndicator( oxygen, timeStep / 480.0f, SignType.Oxygen ); // 8 min to die without oxygen
				}
			}
			else
			{
				// Inside, oxygen drains fast only when the room's oxygen is extremely low, and it
				// recovers only when the room's oxygen is not low. Between those two levels the
				// value holds. With no current construction, oxygen is neither drained nor
				// restored.
				if( mCurrentConstruction != null )
				{
					if( mCurrentConstruction.getOxygenIndicator().isExtremelyLow() )
					{
						updateIndicator( oxygen, timeStep / 20.0f, SignType.Oxygen  ); // 20 secs to die without oxygen
					}

					if( !mCurrentConstruction.getOxygenIndicator().isLow() )
					{
						getIndicator( CharacterIndicator.Oxygen ).increase( timeStep / 20.0f );  // 20 secs to recover oxygen
					}

					updateSign( getIndicator( CharacterIndicator.Oxygen ), SignType.Oxygen );
				}
			}
			
			updateSign( getIndicator( CharacterIndicator.Health ), SignType.Health );

			// Consciousness is resolved before health, so a KO from this tick already blocks the
			// sick bay check in updateHealth on the same step.
			updateConciousness( timeStep );
			updateHealth( timeStep );

			if( mInmunityToContagionTime > 0.0f )
			{
				mInmunityToContagionTime -= timeStep;
				if( mInmunityToContagionTime < 0.0f )
				{
					mInmunityToContagionTime = 0.0f;
				}
			}
			
			// Runs last, so a visitor who lost its ship can pick up a landed one in the same tick.
			updateOwnedShip();
		}

		protected override List<string> getAnimationNames( CharacterAnimationType animationType )
		{
			return mSpecialization.getAnimationNames( animationType, mLocation, mGender );
		}
		
		void decayMorale( float amount )
		{
			// The factor grows with the total character count. Zero characters give 0.5, 100 give
			// Clamp01(0.5), so a factor of 1.25, and 200 or more give 2.0. For example,
			// decayMorale(0.01) with 100 characters removes 0.0125 morale.
			float moraleDecayMultiplier = Mathf.Lerp( 0.5f, 2.0f, Mathf.Clamp01( Character.mCharacters.Count * 0.005f ) );  // Lower morale loss if colony is small
			updateIndicator( getIndicator( CharacterIndicator.Morale ), amount * moraleDecayMultiplier, SignType.Morale );
		}
		
		void updateHealth( float timeStep )
		{
			Indicator health = getIndicator( CharacterIndicator.Health );
			// Humans with no condition, or with a condition carrying ConditionType.FlagRecoverWhenHealthy while health is at
			// VeryLow or above, recover instead of decaying.
			if( mCondition == null || ( mCondition.hasFlag( ConditionType.FlagRecoverWhenHealthy ) && health.getLevel() >= IndicatorLevel.VeryLow ) )
			{
				// Recovery pauses outdoors during a storm. Once health is maxed, a remaining
				// recoverable condition is cleared.
				if( mLocation == Location.Interior || Singleton<DisasterManager>.getInstance().getStormInProgress() == null )
				{
					if( health.isMaxedOut() )
					{
						clearCondition();
					}
					else
					{
						health.increase( timeStep / 300.0f );  // 5 min to fully health recovery
					}
				}
			}
			else
			{
				// Condition.update returning true ends the condition at once.
				if( mCondition.update( timeStep ) )
				{
					clearCondition();
				}
				else
				{
					// Get condition data
					ConditionType conditionType = mCondition.getConditionType();
					// While a medic restores this human, no decay is applied, but contagion below
					// still runs.
					if( !isBeingRestored() )
					{
						// Get update time that is fixed of variate
						float updateTime = 0.0f;
						
						// Special case of contagious condition
						if( getIndicator( CharacterIndicator.Health ).getValue() > conditionType.getHealthCap() )
						{
							 // Don't instantly decay to health cap (better for game event consecuences), for that add this tiny client side decay
							updateTime += timeStep * 0.005f;  // Health cap reached in 200 secs
						}

						// Add condition individual decay
						if( conditionType.getHealthDecayTime() > 0.0f ) // negative means never decay
						{
							// Example with timeStep 1, health above the cap and a decay time of
							// 100: updateTime = 0.005 + 0.01 = 0.015. In a sick bay bed it becomes
							// 0.01125.
							updateTime += timeStep / conditionType.getHealthDecayTime();
						}
						
						// Special case where doctors do better condition care
						if( isInSickBaybed() )
						{
							// Being in a sick bay bed (ComponentType.FlagHeal component) cuts condition health
							// decay by 25%.
							updateTime *= 0.75f;  // Curious fact: not affect nutrition, water, sleep :)
						}
						
						// Update health depending of condition type
						if( updateTime > 0.0f )
						{
							decayIndicator( CharacterIndicator.Health, updateTime );
						}
					}
					
					// Contagious process
					if( mInmunityToContagionTime <= 0.0f && conditionType.hasFlag( ConditionType.FlagContagious ) && mCondition.getContagionTime() > 30.0f )
					{
						// A spread is attempted only after more than 30 seconds of contagion time.
						// The timer restarts whether or not the roll succeeds, and Range(0, 3) ==
						// 0 gives a 1 in 3 chance.
						mCondition.resetContagionTime();

						if( UnityEngine.Random.Range( 0, 3 ) == 0 )
						{
							Human otherBeing = findNearest( this );
							// With no other living human, findNearest returns null and nothing
							// spreads. Infection needs the other within 10 units, compared squared.
							if( otherBeing != null && (otherBeing.getPosition() - getPosition()).sqrMagnitude < 10.0f * 10.0f )
							{
								// The other human gets a fresh condition of the same type,
								// replacing any they had, and the immunity window protects the
								// spreader, not the person infected.
								otherBeing.setCondition( conditionType );
								mInmunityToContagionTime = 3600.0f;  // 1 hour to be prepared to get contagious condition again
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// True when any current interaction targets a construction component whose type carries
		/// ComponentType.FlagHeal. Null or empty interactions give false.
		/// </summary>
		bool isInSickBaybed()
		{
			// See if some interaction is a sickBayInteraction
			if( mInteractions != null )
			{
				for( int i = 0; i < mInteractions.Count; i++ )
				{
					ConstructionComponent component = mInteractions[i].getSelectable() as ConstructionComponent;
					if( component != null && component.getComponentType().hasFlag( ComponentType.FlagHeal ) )
					{
						return true;
					}
				}
			}
			return false;
		}
		
		void updateConciousness( float timeStep )
		{
			// Sleep is not among the four causes, so exhaustion alone never knocks a human out.
			bool status = isStatusExtremelyLow( CharacterIndicator.Oxygen ) ||
			              isStatusExtremelyLow( CharacterIndicator.Nutrition ) ||
			              isStatusExtremelyLow( CharacterIndicator.Hydration ) ||
			              isStatusExtremelyLow( CharacterIndicator.Health );

			// Someone lying in a bed, on a floor sleep spot or in a sick bay is not knocked out,
			// even when a vital is extremely low.
			if( status && mState != State.Ko && mState != State.Dead && !isLayingDown() )
			{
				setKo();
			}
			
			// Recovering from every extreme low wakes the human back to idle.
			if( mState == State.Ko && !status )
			{
				setIdle();
			}
			
			if( mState == State.Ko && status )
			{
				getIndicator( CharacterIndicator.Health ).decrease( timeStep / 20.0f );  // 20 secs to die when conscious lost
			}
			
			// Checked last, so the KO health drain from this same call can cause death
			// immediately.
			if( getIndicator( CharacterIndicator.Health ).isMin() && !isDead() )
			{
				setDead();
			}
		}
		
		void updateOwnedShip()
		{
			// Only visitors get a lost or destroyed ship replaced. The first VisitorShip is taken
			// only if it is landed and reports at least one pending visitor.
			if( mSpecialization == SpecializationList.VisitorInstance )  // Visitor
			{
				if( mOwnedShip == null || mOwnedShip.isDestroyed() )
				{
					VisitorShip landedShip = Ship.getFirstOfType<VisitorShip>();
					if( landedShip != null && landedShip.isLanded() && landedShip.getPendingVisitorCount() >= 1 )
					{
						Debug.Log( "Reassigning ship of: " + getName() );
						landedShip.addPendingVisitor();
						mOwnedShip = landedShip;
					}
				}
			}
		}
		
		protected override void setDead()
		{
			// Standard death message
			string messageText = StringList.get( "message_colonist_died", getName() );
			Texture2D texture = ResourceList.StaticIcons.Death;
			Message condensedType = Message.DeathGeneric;

			// Check for specific death cases
			if( mSpecialization == SpecializationList.IntruderInstance )
			{
				messageText = StringList.get( "message_intruder_killed", getName() );
				condensedType = Message.IntrudersKilled;
			}
			else if( isStatusExtremelyLow( CharacterIndicator.Nutrition ) )
			{
				messageText = StringList.get( "message_colonist_died_starvation", getName() );
				condensedType = Message.DeathStarvation;
			}
			else if( isStatusExtremelyLow( CharacterIndicator.Hydration ) )
			{
				messageText = StringList.get( "message_colonist_died_dehydration", getName() );
				condensedType = Message.DeathDehydration;
			}
			else if( isStatusExtremelyLow( CharacterIndicator.Oxygen ) )
			{
				messageText = StringList.get( "message_colonist_died_oxygen", getName() );
				condensedType = Message.DeathOxygen;
			}
			else if( mCondition != null )
			{
				messageText = StringList.get( "message_colonist_died_condition", getName(), mCondition.getConditionType().getName() );
				texture = mCondition.getConditionType().getIcon();
			}

			Message message = new Message( messageText, texture, this );
			
			// Condensed death message
			message.setCondensedMessage( condensedType );
			
			Singleton<MessageLog>.getInstance().addMessage( message );

			if( mInteractions != null )
			{
				// Interactions are cleared before base.setDead runs.
				mInteractions.Clear();
			}

			base.setDead();
			
			// Witnesses within 10 units, compared squared, lose 0.2 morale, subject to the filters
			// in decayMoraleRadius.
			decayMoraleRadius( getPosition(), 10.0f, 0.2f );
		}
		
		protected override void setKo()
		{
			base.setKo();  // Call parent method
			
			// Play death wind
			if( mLocation == Location.Interior )
			{
				// Any gender other than Male, including Unknown, takes the female sound.
				if( mGender == Gender.Male )
				{
					playSound( SoundList.getInstance().HumanInteriorMaleDeath );
				}
				else
				{
					playSound( SoundList.getInstance().HumanInteriorFemaleDeath );
				}
			}
			else
			{
				if( mGender == Gender.Male )
				{
					playSound( SoundList.getInstance().HumanExteriorMaleDeath );
				}
				else
				{
					playSound( SoundList.getInstance().HumanExteriorFemaleDeath );
				}
			}
			
			// Animation
			mQueuedAnimation = null;
			// Queued animation state is dropped so only the die animation chosen below plays.
			mQueuedAnchorPoint = null;

			// Si el personaje no posee oxígeno o agua, realiza su animación lentamente
			if( isIndicatorLessOrEqual( CharacterIndicator.Oxygen, IndicatorLevel.ExtremelyLow ) || isIndicatorLessOrEqual( CharacterIndicator.Hydration, IndicatorLevel.ExtremelyLow ) )
			{
				playAnimation( new CharacterAnimation( CharacterAnimationType.DieSlow, 1.0f ), WrapMode.ClampForever, CharacterAnimation.PlayMode.CrossFade );
			}
			else
			{
				playAnimation( new CharacterAnimation( CharacterAnimationType.Die, 1.0f ), WrapMode.ClampForever, CharacterAnimation.PlayMode.CrossFade );
			}
		}

		/// <summary>
		/// Higher values give more severe colors: above 0.5 is ExtremelyLow, above 0.3 up to 0.5 is
		/// VeryLow, and 0.3 or below is Low.
		/// </summary>
		public Color getSignColor( float value )
		{
			if( value > 0.5f )
			{
				return GuiStyles.UiColorExtremelyLow;
			}
			else if( value > 0.3f )
			{
				return GuiStyles.UiColorVeryLow ;
			}
			
			return GuiStyles.UiColorLow;
		}
		
		public override float getMaxSpeed()
		{
			// Base speed ranges from 2.0 with nutrition and sleep at 0 to 4.4 with both at 1. Each
			// factor below multiplies it. A full-fed colonist outside, carrying a load and ill,
			// gets 4.4 × 0.75³ ≈ 1.86.
			float maxSpeed = 4.0f * ( 0.5f + getIndicator( CharacterIndicator.Nutrition ).getValue() * 0.3f + getIndicator( CharacterIndicator.Sleep ).getValue() * 0.3f );
			
			if( mLoadedResource != null )
			{
				maxSpeed *= 0.75f;  // Reduce speed if transporting something
			}
			
			if( mLocation == Location.Exterior )
			{
				maxSpeed *= 0.75f;  // Slower in the exterior
			}

			if( mCondition != null )
			{
				maxSpeed *= 0.75f;  // Reduce speed if have any condition
			}
			
			if( mLocation == Location.Exterior )
			{
				Disaster stormInProgress = Singleton<DisasterManager>.getInstance().getStormInProgress();
				if( stormInProgress != null )
				{
					// Storm intensity 0 keeps speed unchanged, and intensity 1 cuts it to a
					// quarter.
					float speedDecrease = Mathf.Lerp( 1.0f, 0.25f, stormInProgress.getIntensity() );  // View velocity under storm
					maxSpeed *= speedDecrease;
				}
			}
			
			return maxSpeed;
		}

		public override Texture2D getIcon()
		{
			if( mGender == Gender.Female )
			{
				return mSpecialization.getIconFemale();
			}
			
			return mSpecialization.getIcon();
		}
		
		public override void createModel()
		{
			// The selected model is restored before its materials are destroyed, and outlines are
			// refreshed after the new model is set.
			if( isSelected() )
			{
				restoreModel();
			}
			
			mMaterials.destroyAll();

			GameObject model = null;
			// Interaction needs take priority over location. The exterior model is built without
			// the head, skin or hair indexes.
			if( anyInteractions() && getFirstInteraction().requiresTracksuit() )
			{
				model = mSpecialization.createTracksuitModel( mMaterials, mGender, mHeadIndex, mSkinColorIndex, mHairColorIndex );
			}
			else if( anyInteractions() && getFirstInteraction().requiresUncoveredHead() )
			{
				model = mSpecialization.createUncoveredModel( mMaterials, mGender, mHeadIndex, mSkinColorIndex, mHairColorIndex );
			}
			else if( mLocation == Location.Interior )
			{
				model = mSpecialization.createModel( mMaterials, mGender, mHeadIndex, mSkinColorIndex, mHairColorIndex );
			}
			else
			{
				model = mSpecialization.createModelExterior( mMaterials );
			}
			
			setModel( model );
			
			if( isSelected() )
			{
				Selection.refreshOutlines();
			}
		}
		
		protected override void setLocation( Location location )
		{
			base.setLocation( location );
			// Interior and exterior models differ, so any location change rebuilds the model.
			createModel();
		}
		
		//---------------------------------------------------------------------
		public VisitorShip getOwnedShip()
		{
			return mOwnedShip;
		}
		
		public bool isOwnedShipAvailable()
		{
			return mOwnedShip != null && !mOwnedShip.isDestroyed() && mOwnedShip.isLanded();
		}
		
		public void setOwnedShip( VisitorShip ship )
		{
			mOwnedShip = ship;
		}
		
		public float getTimeSinceRageDecision()
		{
			return mTimeSinceRageDecision;
		}
		
		public void clearTimeSinceRageDecision()
		{
			mTimeSinceRageDecision = 0.0f;
		}
		
		public override void setCondition( ConditionType conditionType )
		{
			// Clearing first keeps at most one condition and one set of description item and sign.
			// Setting a condition of the same type restarts it from a new Condition.
			clearCondition();
			
			mCondition = Condition.create( conditionType );
			
			initCondition();
		}
		
		/// <summary>
		/// Requires mCondition to be non-null. Callers check it or have just assigned it.
		/// </summary>
		void initCondition()
		{
			ConditionType conditionType = mCondition.getConditionType();
			mDescriptionItems.add( conditionType.getDescriptionItem() );
			setSignEnabled( SignType.HumanCondition, conditionType.getSeverity(), conditionType.getWarningSign() );
		}
		
		public void clearCondition()
		{
			if( mCondition != null )
			{
				mDescriptionItems.remove( mCondition.getConditionType().getDescriptionItem() );

				mCondition = null;
				setSignDisabled( SignType.HumanCondition );
			}
		}
		
		public override Condition getCondition()
		{
			return mCondition;
		}
		
		public override void onMealEaten( ResourceSubtype subtype )
		{
			if( subtype == ResourceSubtype.Basic )  // Basic meal
			{
				mBasicMealCount++;
				// Fifteen basic meals in a row cause malnutrition and restart the count. For
				// example, 14 basic meals followed by one other meal set the count back to 0.
				if( mBasicMealCount >= 15 )
				{
					setCondition( TypeList<ConditionType,ConditionTypeList>.find<ConditionMalnutrition>() );
					mBasicMealCount = 0;
				}
			}
			else // Able nutrition
			{
				mBasicMealCount = 0;
				// A non-basic meal clears only malnutrition, and other conditions stay.
				if( mCondition != null && mCondition.getConditionType() == TypeList<ConditionType,ConditionTypeList>.find<ConditionMalnutrition>() )
				{
					clearCondition();
				}
			}
			
			base.onMealEaten( subtype );
		}
		
		public override string getHelpId()
		{
			return mSpecialization.GetType().Name;
		}
		
		public override void playFleeSound()
		{
			if( mGender == Gender.Male )
			{
				Singleton<AudioPlayer>.getInstance().play( SoundList.getInstance().CharacterFleeMale, this );
			}
			else
			{
				Singleton<AudioPlayer>.getInstance().play( SoundList.getInstance().CharacterFleeFemale, this );
			}
		}
		
		/// <summary>
		/// A floor sleep interaction, or any interaction with a component flagged as sleeper or
		/// heal, counts as lying down. Null or empty interactions give false.
		/// </summary>
		bool isLayingDown()
		{
			if( mInteractions != null )
			{
				for( int i = 0; i < mInteractions.Count; i++ )
				{
					if( mInteractions[i] is InteractionSleepFloor )
					{
						return true;
					}
					
					ConstructionComponent component = mInteractions[i].getSelectable() as ConstructionComponent;
					if( component != null )
					{
						ComponentType componentType = component.getComponentType();
						if( componentType.hasFlag( ComponentType.FlagSleeper ) || componentType.hasFlag( ComponentType.FlagHeal ) )
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		public override Bounds getSelectionBounds()
		{
			if( isLayingDown() )
			{
				// Both boxes start at ground level: a 1-unit cube centered 0.5 up when lying, or a
				// 1.7-tall box centered 0.85 up when standing.
				return new Bounds( getPosition() + Vector3.up * 0.5f, new Vector3( 1.0f, 1.0f, 1.0f ) );
			}
			
			return new Bounds( getPosition() + Vector3.up * 0.85f, new Vector3( 0.5f, 1.7f, 0.5f ) );
		}
		
		public override bool needsRestoring( )
		{
			ConstructionComponent component = getInteractionComponent();
			// Only people interacting with a sick bay (ComponentType.FlagHeal) component and having a condition
			// ask for a medic.
			if( component != null && component.hasFlag( ComponentType.FlagHeal ) && mState == Character.State.Interacting )
			{
				return mCondition != null;
			}
			
			return false;
		}
		
		public override Specialization getRestorerSpecialization()
		{
			return TypeList<Specialization,SpecializationList>.find<Planetbase.Medic>();
		}
		
		public override ResourceType getRestoringResource()
		{
			return TypeList<ResourceType,ResourceTypeList>.find<MedicalSupplies>();
		}
		
		public override bool restore( float amount )
		{
			// When the health increase reports true, the condition is cleared and true is passed
			// back to the restoring caller.
			if( getIndicator( CharacterIndicator.Health ).increase( amount ) )
			{
				clearCondition();
				return true;
			}
			
			return false;
		}
		
		public override string getDescription()
		{
			string description = base.getDescription();
			if( Singleton<DebugManager>.getInstance().showExtraDescriptionInfo() )
			{
				if( mCondition != null )
				{
					description += mCondition.getDescription() + "\n";
				}
				
				if( mOwnedShip != null )
				{
					description += "Owned ship: " + mOwnedShip + "\n";
				}
			}
			
			return description;
		}
		
		//---------------------------------------------------------------------
		// Static methods
		
		public static Human findNearest( Character character, Specialization specialization = null )
		{
			// A null specialization matches anyone. The character itself and dead humans are
			// skipped. On equal distances the earlier list entry wins, since the comparison is
			// strict. Returns null when no one qualifies.
			float nearestSqrDistance = float.MaxValue;
			Human nearest = null;

			foreach( Character other in mCharacters )
			{
				Human otherHuman = other as Human;
				if( other != character && otherHuman != null && !otherHuman.isDead() )
				{
					if( otherHuman.getSpecialization() == specialization || specialization == null )
					{
						float sqrLength = (character.getPosition() - otherHuman.getPosition()).sqrMagnitude;
						if( sqrLength < nearestSqrDistance )
						{
							nearest = otherHuman;
							nearestSqrDistance = sqrLength;
						}
					}
				}
			}
			
			return nearest;
		}
		
		// Return the nearest Guest if its targeters count is less or equal than maxTargeters
		public static Guest findNearestDetectedIntruder( Character character, int maxTargeters = int.MaxValue, float maxRadius = 10000.0f )
		{
			// Distances are compared squared, so the default 10000 radius becomes 1e8. Returns
			// null when no intruder list exists or no intruder is strictly inside the radius.
			float maxSqrRange = maxRadius * maxRadius;
			
			List<Character> intruders = null;
			if( Character.mSpecializationCharacters.TryGetValue( SpecializationList.IntruderInstance, out intruders ) )
			{
				float longerSqrRange = float.MaxValue;
				Guest targetedGuest = null;
				for( int j = 0; j < intruders.Count; j++ )
				{
					Guest intruder = intruders[j] as Guest;
					// Only living, conscious, interior intruders with Character.StatusFlagDetected and no more
					// than maxTargeters targeters qualify.
					if( intruder != null && intruder.getTargeterCount() <= maxTargeters && intruder.getLocation() == Location.Interior && intruder != character && !intruder.isDead() && !intruder.isKo() && intruder.hasStatusFlag( Character.StatusFlagDetected ) )
					{
						float sqrLength = (character.getPosition() - intruder.getPosition()).sqrMagnitude;
						if( sqrLength < maxSqrRange && sqrLength < longerSqrRange )
						{
							targetedGuest = intruder;
							longerSqrRange = sqrLength;
						}
					}
				}
				
				return targetedGuest;
			}
			
			return null;
		}

		public static Human findNearest( Vector3 position )
		{
			// Unlike the overload taking a character, no one is excluded except dead humans, so a
			// human standing at the position returns itself.
			float nearestSqrDistance = float.MaxValue;
			Human nearest = null;

			foreach( Character other in mCharacters )
			{
				Human otherHuman = other as Human;
				if( otherHuman != null && !otherHuman.isDead() )
				{
					float sqrLength = (position - otherHuman.getPosition()).sqrMagnitude;
					if( sqrLength < nearestSqrDistance )
					{
						nearest = otherHuman;
						nearestSqrDistance = sqrLength;
					}
				}
			}
			
			return nearest;
		}
		
		public static Human getWithCondition( ConditionType conditionType )
		{
			// Returns the first match in mCharacters order, dead or alive, or null.
			for( int i = mCharacters.Count, j = 0; j < i; j++ )
			{
				Human otherColonist = mCharacters[j] as Human;
				if( otherColonist != null )
				{
					Condition condition = otherColonist.getCondition();
					if( condition != null && condition.getConditionType() == conditionType )
					{
						return otherColonist;
					}
				}
			}
			
			return null;
		}
		
		public static Human getFirstHuman()
		{
			List<Character> colonists = null;
			// Colonists are preferred, and the first guest is used only when no colonist is
			// listed.
			if( Character.mTypeCharacters.TryGetValue( typeof( Colonist ), out colonists ) && colonists.Count > 0 )
			{
				return colonists[0] as Human;
			}
			
			List<Character> guests = null;
			if( Character.mTypeCharacters.TryGetValue( typeof( Guest ), out guests ) && guests.Count > 0 )
			{
				return guests[0] as Human;
			}
			
			return null;
		}
		
		public static void decayMoraleRadius( Vector3 position, float radius, float amount )
		{
			float sqrRadius = radius * radius;
			for( int i = Character.mCharacters.Count, j = 0; j < i; j++ )
			{
				Character character = mCharacters[j];
				// Applies to every character type, not just humans, skipping fearless
				// specializations as well as KO and dead characters. Only those strictly inside
				// the radius are affected.
				if( !character.getSpecialization().isFearless() && !character.isKo() && !character.isDead() )
				{
					if( ( character.getPosition() - position ).sqrMagnitude < sqrRadius )
					{
						character.decayIndicator( CharacterIndicator.Morale, amount );
					}
				}
			}
		}
		
		public static void setIdleRadius( Vector3 position, float radius )
		{
			float sqrRadius = radius * radius;
			for( int i = Character.mCharacters.Count, j = 0; j < i; j++ )
			{
				Character character = mCharacters[j];
				if( character.getSpecialization() != SpecializationList.IntruderInstance && !character.isDead() )
				{
					if( ( character.getPosition() - position ).sqrMagnitude < sqrRadius && !character.isFighting() )
					{
						// Combat specializations keep their state and only drop an interaction
						// when not carrying anything. Everyone else not carrying anything and not
						// fleeing drops an interaction and goes idle. Intruders, the dead and
						// fighters are left untouched.
						if( Singleton<SecurityManager>.getInstance().isSpecializationCombating( character.getSpecialization() ) )
						{
							if( character.getState() == Character.State.Interacting && !character.isLoaded() )
							{
								character.removeInteraction( character.getFirstInteraction() );
							}
						}
						else if( !character.isLoaded() && !character.isFleeing() )
						{
							if( character.getState() == Character.State.Interacting )
							{
								character.removeInteraction( character.getFirstInteraction() );
							}
							
							character.setIdle();
						}
					}
				}
			}
		}
		
		public static void debugRandomizeHeads()
		{
			for( int i = 0; i < Character.mCharacters.Count; i++ )
			{
				Human human = Character.mCharacters[i] as Human;
				if( human != null )
				{
					// Rerolls appearance the same way init does, then rebuilds each model so the
					// change shows.
					human.mHeadIndex = UnityEngine.Random.Range( 0, human.mSpecialization.getHeadCount( human.mGender ) );
					EthnicParameters ethnicParameters = human.mSpecialization.getEthnicParameters( human.mGender, human.mHeadIndex );
					if( ethnicParameters != null )
					{
						human.mSkinColorIndex = UnityEngine.Random.Range( 0, ethnicParameters.SkinColors.Length );
						human.mHairColorIndex = UnityEngine.Random.Range( 0, ethnicParameters.HairColors.Length );
					}
					
					human.createModel();
				}
			}
		}
	}
}
