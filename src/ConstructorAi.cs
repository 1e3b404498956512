/*
 * Builds the rule set shared by every caller of getInstance: one lazily created object whose
 * constructor fills the inherited idle and target rule lists in a fixed order.
 */
using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Constructor bots build, repair constructions and restore other bots, fetching the
	/// materials and spares that needs.
	/// </summary>
	public class ConstructorAi : BaseAi
	{
		/// <summary>
		/// Null until the first getInstance call creates it; every later call returns that same
		/// object.
		/// </summary>
		private static ConstructorAi mAi = null;

		public static ConstructorAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new ConstructorAi();
			}

			return mAi;
		}

		public ConstructorAi()
		{
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			// Idle rules go in the order below, from self-repair first to wandering last, and
			// reordering these calls reorders mIdleRules.
			mIdleRules.Add(new AiRuleGoSelfRepair());
			mIdleRules.Add(new AiRuleGoEmergencyRepair());
			mIdleRules.Add(new AiRuleGoRestore());
			mIdleRules.Add(new AiRuleGoDeliverConstructionMaterials());
			mIdleRules.Add(new AiRuleGoRepair());
			mIdleRules.Add(new AiRuleGoStoreLoadedResources());
			mIdleRules.Add(new AiRuleDropResource());
			mIdleRules.Add(new AiRuleGoBuild());
			mIdleRules.Add(new AiRuleGoGetResourceToRepair());
			mIdleRules.Add(new AiRuleGoGetConstructionMaterials());
			mIdleRules.Add(new AiRuleGetOutOfTheWay());
			mIdleRules.Add(new AiRuleWanderInterior());

			// As in DrillerAi, the target rules end with AiRuleSetIdle.
			mTargetRules.Add(new AiRuleEnterAirlock());
			mTargetRules.Add(new AiRulePickUpResource());
			mTargetRules.Add(new AiRuleUseComponent(ComponentType.FlagRepair));
			mTargetRules.Add(new AiRuleRestore());
			mTargetRules.Add(new AiRuleBuild());
			mTargetRules.Add(new AiRuleRepair());
			mTargetRules.Add(new AiRuleDeliverResource());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
