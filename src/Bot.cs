using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// A robot of one of the bot specializations (carrier, constructor, driller). It needs no
	/// oxygen, food or sleep; its only indicator is its condition, which wears down over time and
	/// is restored at a bot repair component or by a constructor. A bot whose condition runs out
	/// breaks down for good.
	/// </summary>
	public class Bot : Character
	{
		/// <summary>
		/// Seconds for a full condition to wear out at integrity factor 1; a lower factor wears it
		/// out sooner.
		/// </summary>
		private const float ConditionDecayTime = 1800.0f;

		public Bot()
		{
			Indicator condition = new Indicator( StringList.get( "condition" ), ResourceList.StaticIcons.Condition, IndicatorType.Normal, 1.0f, 1.0f, SignType.Condition );
			condition.setLevels( 0.1f, 0.5f, 0.7f, 0.8f );
			condition.setOrientation( IndicatorOrientation.Vertical );
			mIndicators[(int)CharacterIndicator.Condition] = condition;
		}

		/// <summary>
		/// Bots are named after their specialization's prefix and their id, for example "CR-42".
		/// </summary>
		protected override void init( Specialization specialization, Vector3 position, Location location )
		{
			base.init( specialization, position, location );
			mName = specialization.getNamePrefix() + "-" + mId;
		}

		/// <summary>
		/// Condition wears down except while it is being restored.
		/// </summary>
		public override void tick( float timeStep )
		{
			base.tick( timeStep );

			if( mState != State.Interacting || !mInteractions[0].isRestoreStatusInteraction() )
			{
				Indicator condition = getIndicator( CharacterIndicator.Condition );
				updateIndicator( condition, timeStep / ( ConditionDecayTime * mSpecialization.getIntegrityFactor() ), SignType.Condition );
				if( condition.isMin() )
				{
					setDead();
				}
			}
		}

		protected override void setDead()
		{
			Message message = new Message( StringList.get( "message_bot_died", getName() ), ResourceList.StaticIcons.Condition, this );
			message.setCondensedMessage( Message.DeathBot );
			Singleton<MessageLog>.getInstance().addMessage( message );

			base.setDead();

			mQueuedAnimation = null;
			mQueuedAnchorPoint = null;
			playAnimation( new CharacterAnimation( CharacterAnimationType.Die, 1.0f ), WrapMode.ClampForever, CharacterAnimation.PlayMode.CrossFade );
		}

		public override bool requiresOxygen()
		{
			return false;
		}

		/// <summary>
		/// 4 units per second scaled by the specialization's speed factor, and by 0.75 while
		/// carrying; a driller (0.6) carrying something moves at 1.8.
		/// </summary>
		public override float getMaxSpeed()
		{
			float maxSpeed = 4.0f * mSpecialization.getSpeedFactor();
			if( mLoadedResource != null )
			{
				maxSpeed *= 0.75f;
			}
			return maxSpeed;
		}

		public override float getHeight()
		{
			return 1.0f;
		}

		public override Texture2D getIcon()
		{
			return mSpecialization.getIcon();
		}

		public override string getSubtitle()
		{
			return mSpecialization.getName();
		}

		public override Bounds getSelectionBounds()
		{
			return new Bounds( getPosition() + Vector3.up * 0.5f, new Vector3( 0.8f, 1.0f, 0.8f ) );
		}

		protected override List<string> getAnimationNames( CharacterAnimationType animationType )
		{
			return mSpecialization.getAnimationNames( animationType, mLocation, Human.Gender.Unknown );
		}

		/// <summary>
		/// A bot with low condition that nobody is restoring yet waits for a constructor.
		/// </summary>
		public override bool needsRestoring()
		{
			return !isDead() && isIndicatorLow( CharacterIndicator.Condition ) && !isBeingRestored();
		}

		public override Specialization getRestorerSpecialization()
		{
			return TypeList<Specialization, SpecializationList>.find<Constructor>();
		}

		public override ResourceType getRestoringResource()
		{
			return ResourceTypeList.SparesInstance;
		}

		/// <summary>
		/// Returns true once the condition is full.
		/// </summary>
		public override bool restore( float amount )
		{
			return restoreStatus( CharacterIndicator.Condition, amount );
		}

		/// <summary>
		/// Whether any bot with one of the given specialization flags is idle and able to take a
		/// job; while one is, colonists leave that kind of job (carrying, building, mining) to
		/// the bots.
		/// </summary>
		public static bool anyFree( int flags )
		{
			List<Character> bots = null;
			if( mTypeCharacters.TryGetValue( typeof( Bot ), out bots ) )
			{
				for( int i = 0; i < bots.Count; ++i )
				{
					Character bot = bots[i];
					if( bot.hasFlag( flags ) && bot.isFree() && !bot.isLoaded() && bot.isFitForWork() )
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
