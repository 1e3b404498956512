/*
 * Builds the behaviour rules for visitors once, on the first request. It combines the common human
 * survival rules with visitor rules for drinking, relaxing, going back to and entering their ship,
 * and wandering indoors.
 */
using System.Collections.Generic;

namespace Planetbase
{
	public class VisitorAi : BaseAi
	{
		private static VisitorAi mAi = null;

		public static VisitorAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new VisitorAi();
			}

			return mAi;
		}

		public VisitorAi()
		{
			// Both lists are created before any rule is added.
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			addHumanSurvivalRules();

			// Visitor-specific rules.
			mIdleRules.Add(new AiRuleGoGetResourceToConsume<AlcoholicDrink>(CharacterIndicator.Morale, IndicatorLevel.Suboptimal));
			mIdleRules.Add(new AiRuleGoRelax(IndicatorLevel.Suboptimal));
			mIdleRules.Add(new AiRuleGoBackToShip());
			mIdleRules.Add(new AiRuleGoInterior());
			mIdleRules.Add(new AiRuleWanderInterior());

			addHumanSurvivalTargetRules();

			// Visitor-specific rules.
			mTargetRules.Add(new AiRuleRelax());
			mTargetRules.Add(new AiRuleEnterShip());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
