using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// The AI of every colonist specialization. The work rules test the character's flags and
	/// specialization themselves, so one rule list serves workers, biologists, engineers, medics
	/// and guards alike.
	/// </summary>
	public class HumanAi : BaseAi
	{
		private static HumanAi mAi = null;

		public static HumanAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new HumanAi();
			}

			return mAi;
		}

		/// <summary>
		/// After survival come security (fleeing or fighting intruders), emergencies, then what to
		/// do with a carried resource, then work by priority, and finally comfort and wandering.
		/// </summary>
		public HumanAi()
		{
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			addHumanSurvivalRules();

			mIdleRules.Add(new AiRuleFleeIntruder());
			mIdleRules.Add(new AiRuleGoFightIntruder());
			mIdleRules.Add(new AiRuleGoEmergencyRepair());
			mIdleRules.Add(new AiRuleGoEmergencyFoodMaintenance());
			mIdleRules.Add(new AiRuleGoEmergencyFillSparesWorkshops());
			mIdleRules.Add(new AiRuleGoRestore());

			// A carried resource goes where it is needed, else to storage, else to the floor.
			mIdleRules.Add(new AiRuleGoTradeLoadedResources());
			mIdleRules.Add(new AiRuleGoDeliverConstructionMaterials());
			mIdleRules.Add(new AiRuleGoRepair());
			mIdleRules.Add(new AiRuleGoFillTransformers());
			mIdleRules.Add(new AiRuleGoStoreLoadedResources());
			mIdleRules.Add(new AiRuleDropResource());

			mIdleRules.Add(new AiRuleGoBuild());
			mIdleRules.Add(new AiRuleGoOperate(AiRule.Priority.HighPriorityOnly));
			mIdleRules.Add(new AiRuleGoMine(AiRule.Priority.HighPriorityOnly));
			mIdleRules.Add(new AiRuleGoGetResourceToRepair());
			mIdleRules.Add(new AiRuleGoGetConstructionMaterials());
			mIdleRules.Add(new AiRuleGoOperate(AiRule.Priority.All));
			mIdleRules.Add(new AiRuleGoMine(AiRule.Priority.EmptyOnly));
			mIdleRules.Add(new AiRuleGoLoadResourcesForTransformers());
			mIdleRules.Add(new AiRuleGoLoadResourcesToTrade());
			mIdleRules.Add(new AiRuleGoLoadResourcesToStore());
			mIdleRules.Add(new AiRuleGoMine(AiRule.Priority.All));

			mIdleRules.Add(new AiRuleGoDrink(IndicatorLevel.Suboptimal));
			mIdleRules.Add(new AiRuleGoGetResourceToConsume<Meal>(CharacterIndicator.Nutrition, IndicatorLevel.Suboptimal));
			mIdleRules.Add(new AiRuleGoRelax(IndicatorLevel.Suboptimal));
			mIdleRules.Add(new AiRuleGoInterior());
			mIdleRules.Add(new AiRuleWanderInterior());

			addHumanSurvivalTargetRules();

			mTargetRules.Add(new AiRuleAttack());
			mTargetRules.Add(new AiRuleRestore());
			mTargetRules.Add(new AiRuleBuild());
			mTargetRules.Add(new AiRuleRepair());
			mTargetRules.Add(new AiRuleOperate());
			mTargetRules.Add(new AiRuleMine());
			mTargetRules.Add(new AiRuleDeliverResource());
			mTargetRules.Add(new AiRuleRelax());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
