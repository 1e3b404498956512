/*
 * Builds a single shared set of carrier-bot rules: the constructor fills the inherited idle and
 * target lists, and getInstance creates the instance on first request and returns the same one
 * after.
 */
using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Carrier bots: keep themselves repaired and move resources, taking a carried one where it is
	/// needed before fetching the next.
	/// </summary>
	public class BotAi : BaseAi
	{
		private static BotAi mAi = null;

		public static BotAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new BotAi();
			}

			return mAi;
		}

		public BotAi()
		{
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			// Idle rules are added in this order: self-repair first, then the rules for resources
			// already carried, then dropping, then loading, and wandering last.
			mIdleRules.Add(new AiRuleGoSelfRepair());
			mIdleRules.Add(new AiRuleGoTradeLoadedResources());
			mIdleRules.Add(new AiRuleGoEmergencyFillSparesWorkshops());
			mIdleRules.Add(new AiRuleGoDeliverConstructionMaterials());
			mIdleRules.Add(new AiRuleGoFillTransformers());
			mIdleRules.Add(new AiRuleGoStoreLoadedResources());
			mIdleRules.Add(new AiRuleDropResource());
			mIdleRules.Add(new AiRuleGoGetConstructionMaterials());
			mIdleRules.Add(new AiRuleGoLoadResourcesForTransformers());
			mIdleRules.Add(new AiRuleGoLoadResourcesToTrade());
			mIdleRules.Add(new AiRuleGoLoadResourcesToStore());
			mIdleRules.Add(new AiRuleGetOutOfTheWay());
			mIdleRules.Add(new AiRuleWanderInterior());

			mTargetRules.Add(new AiRuleEnterAirlock());
			mTargetRules.Add(new AiRulePickUpResource());
			// The one component rule only takes components flagged for repair.
			mTargetRules.Add(new AiRuleUseComponent(ComponentType.FlagRepair));
			mTargetRules.Add(new AiRuleDeliverResource());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
