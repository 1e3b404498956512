/*
 * Uses the same lazily created shared instance as ConstructorAi, with a smaller rule set built
 * around mining.
 */
using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Driller bots work the mines, high priority ones first, and keep themselves repaired.
	/// </summary>
	public class DrillerAi : BaseAi
	{
		private static DrillerAi mAi = null;

		public static DrillerAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new DrillerAi();
			}

			return mAi;
		}

		public DrillerAi()
		{
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			mIdleRules.Add(new AiRuleGoSelfRepair());
			mIdleRules.Add(new AiRuleDropResource());
			// AiRuleGoMine is added twice, first limited to high priority and then for all, so the
			// high-priority instance sits earlier in mIdleRules.
			mIdleRules.Add(new AiRuleGoMine(AiRule.Priority.HighPriorityOnly));
			mIdleRules.Add(new AiRuleGoMine(AiRule.Priority.All));
			mIdleRules.Add(new AiRuleGetOutOfTheWay());
			mIdleRules.Add(new AiRuleWanderInterior());

			mTargetRules.Add(new AiRuleEnterAirlock());
			mTargetRules.Add(new AiRuleUseComponent(ComponentType.FlagRepair));
			mTargetRules.Add(new AiRuleMine());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
