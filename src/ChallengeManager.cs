/*
 * Holds the active challenge for a game and turns it into runtime effects. init stores the
 * challenge, rewrites the current planet through PlanetManager, loads the challenge loading
 * background and sets the landing-ship permissions. update adds up frame time and, while a
 * challenge is set, runs tick each time the sum exceeds TickPeriod. tick moves the status out of
 * InProgress and unlocks techs. The query methods forward to the challenge and return false or
 * null when none is set, so ordinary games can call them too.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ChallengeManager : Singleton<ChallengeManager>
	{
		/// <summary>
		/// Checks run only once this much time has built up, not on every frame.
		/// </summary>
		private const float TickPeriod	= 2.3423f;
		
		private const string kNodeChallengeId = "challenge-id";
		
		/// <summary>
		/// Time built up since the last tick. It is reset to zero after each tick, so any overshoot
		/// past TickPeriod is dropped rather than carried over.
		/// </summary>
		private float mTime;
		
		/// <summary>
		/// Starts as InProgress and is only ever changed away from it; tick never sets it back.
		/// </summary>
		private ChallengeStatus mChallengeStatus = ChallengeStatus.InProgress;
		
		private Challenge mChallenge;
		
		private Texture2D mLoadingbackground;
		
		public ChallengeManager()
		{
		}

		/// <summary>
		/// The field must be set before initChallenge runs, because initChallenge reads the
		/// gameplay modifiers through mChallenge rather than through its parameter.
		/// </summary>
		public void init(Challenge challenge)
		{
			mChallenge = challenge;
			initChallenge(challenge);
		}
		
		public bool isChallengeEnabled()
		{
			return mChallenge != null;
		}

		private void initChallenge(Challenge challenge)
		{
			// Apply challenge modifications to the planet definition.
			Singleton<PlanetManager>.getInstance().modifyCurrentPlanet(challenge);
			
			// Use special images for challenges.
			mLoadingbackground = ResourceUtil.load<Texture2D>("Textures/Screens/texture_loading_background_challenges");
			
			// Set up landing ship permissions.
			LandingPermissions landingPermissions = Singleton<LandingShipManager>.getInstance().getLandingPermissions();
			// Each ship kind stays allowed unless the challenge has the matching Disable modifier.
			landingPermissions.getColonistRefBool().set(!mChallenge.hasGameplayModifier(GameplayModifierType.DisableColonistShips));
			landingPermissions.getMerchantRefBool().set(!mChallenge.hasGameplayModifier(GameplayModifierType.DisableTradingShips));
			landingPermissions.getVisitorRefBool().set(!mChallenge.hasGameplayModifier(GameplayModifierType.DisableVisitorShips));
		}
		
		/// <summary>
		/// Only the challenge id is written; the status and timer are not saved. With no challenge,
		/// an empty node is still created.
		/// </summary>
		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, null);
			
			// Save the challenge id.
			if(mChallenge != null)
			{
				Serialization.serializeString(node, kNodeChallengeId, mChallenge.getId());
			}
		}
		
		public Challenge getCurrentChallenge()
		{
			return mChallenge;
		}
		
		public Texture2D getLoadingBackground()
		{
			return mLoadingbackground;
		}
		
		public void update(float timeStep)
		{
			if(mChallenge != null)
			{
				mTime += timeStep;
				// Example: with steps of 0.5 the sum reaches 2.5 on the fifth step, which is above
				// 2.3423, so tick runs and the extra 0.16 is discarded.
				if(mTime > TickPeriod)
				{
					tick();
					
					mTime = 0.0f;
				}
			}
		}

		public ChallengeStatus getChallengeStatus()
		{
			return mChallengeStatus;
		}
		
		public bool isModuleDisabled(ModuleType moduleType)
		{
			if(mChallenge != null)
			{
				return mChallenge.isModuleDisabled(moduleType);
			}
			
			return false;
		}
		
		public bool isModuleWitoutRequirements(ModuleType moduleType)
		{
			if(mChallenge != null)
			{
				return mChallenge.isModuleWitoutRequirements(moduleType);
			}
			
			return false;
		}
		
		public bool isComponentDisabled(ComponentType componentType)
		{
			if(mChallenge != null)
			{
				return mChallenge.isComponentDisabled(componentType);
			}
			
			return false;
		}
		
		private void tick()
		{
			// Check conditions.
			if(mChallengeStatus == ChallengeStatus.InProgress)
			{
				// Verify if challenge is done.
				if(mChallenge.isDone())
				{
					mChallengeStatus = ChallengeStatus.Done;
				}
			}
			
			// Failure is checked only if the done check left the status as InProgress, so a
			// challenge that is both done and failed in the same tick counts as Done.
			if(mChallengeStatus == ChallengeStatus.InProgress)
			{
				// Verify if challenge failed.
				if(mChallenge.isFailed())
				{
					mChallengeStatus = ChallengeStatus.Failed;
				}
			}
			
			// Unlock technologies.
			if(mChallenge != null)
			{
				// Runs on every tick whatever the status, so unlocks still apply after Done or
				// Failed.
				mChallenge.unlockTechs();
			}
		}
		
		public bool isGameplayModifierActive(GameplayModifierType type)
		{
			if(mChallenge != null)
			{
				return mChallenge.hasGameplayModifier(type);
			}
			
			return false;
		}
			
		public GameplayModifier getGameplayModifier(GameplayModifierType type)
		{
			if(mChallenge != null)
			{
				return mChallenge.getGameplayModifier(type);
			}
			
			return null;
		}
		
		/// <summary>
		/// Reads its argument, not mChallenge, so it works before init. An empty or null required
		/// id means the challenge is always available.
		/// </summary>
		public bool areRequiremenetsMet(Challenge challenge)
		{
			string requiredId = challenge.getRequiredChallengeId();
			if(requiredId != null && requiredId.Length > 0)
			{
				return Singleton<Profile>.getInstance().isChallengeCompleted(requiredId);
			}
			
			return true;
		}
	}
}
