using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Intruders come out of a ship, make for the base through an airlock and attack colonists
	/// when their rage flares up, fighting until one side falls.
	/// </summary>
	public class IntruderAi : BaseAi
	{
		private static IntruderAi mAi = null;

		public static IntruderAi getInstance()
		{
			if (mAi == null)
			{
				mAi = new IntruderAi();
			}

			return mAi;
		}

		public IntruderAi()
		{
			mIdleRules = new List<AiRule>();
			mTargetRules = new List<AiTargetRule>();

			mIdleRules.Add(new AiRuleGoInteriorLowOxygen());
			mIdleRules.Add(new AiRuleGoAttack());
			mIdleRules.Add(new AiRuleGoInterior());
			mIdleRules.Add(new AiRuleWanderInterior());

			mTargetRules.Add(new AiRuleEnterAirlock());
			mTargetRules.Add(new AiRuleAttack());
			mTargetRules.Add(new AiRuleSetIdle());
		}
	}
}
