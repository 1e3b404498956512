using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// A character's decision making: idle rules pick what to do next, target rules what to do on
	/// arrival. Both lists are tried in order and the first rule that applies wins, so each
	/// subclass adds its rules by priority. One instance is shared by every character using it.
	/// </summary>
	public abstract class BaseAi
	{
		protected List<AiRule> mIdleRules;
		protected List<AiTargetRule> mTargetRules;

		/// <summary>
		/// The needs every human shares, most urgent first: breathing, eating what is carried,
		/// healing, then drinking and eating once low, then sleeping.
		/// </summary>
		protected void addHumanSurvivalRules()
		{
			mIdleRules.Add(new AiRuleGoInteriorLowOxygen());
			mIdleRules.Add(new AiRuleGoConsumeResource());
			mIdleRules.Add(new AiRuleGoGetHealing());
			mIdleRules.Add(new AiRuleGoDrink(IndicatorLevel.Low));
			mIdleRules.Add(new AiRuleGoGetResourceToConsume<Meal>(CharacterIndicator.Nutrition, IndicatorLevel.Low));
			mIdleRules.Add(new AiRuleGoSleep());
		}

		/// <summary>
		/// What the survival rules need on arrival: crossing airlocks, picking up food and drink,
		/// consuming it, and using beds, drinking taps and sick bay beds.
		/// </summary>
		protected void addHumanSurvivalTargetRules()
		{
			mTargetRules.Add(new AiRuleEnterAirlock());
			mTargetRules.Add(new AiRulePickUpResource());
			mTargetRules.Add(new AiRuleConsume());
			mTargetRules.Add(new AiRuleUseComponent(ComponentType.FlagSleeper | ComponentType.FlagHydrating | ComponentType.FlagHeal));
		}

		/// <summary>
		/// Called on ticks while the character is free. The winning rule is kept as the current
		/// rule (null when none applies), which is how isFleeing knows a character is fleeing.
		/// </summary>
		public void updateIdle(Character character)
		{
			for (int i = 0; i < mIdleRules.Count; ++i)
			{
				if (mIdleRules[i].update(character))
				{
					character.setCurrentAiRule(mIdleRules[i]);
					return;
				}
			}

			character.setCurrentAiRule(null);
		}

		/// <summary>
		/// Every AI ends its target rules with AiRuleSetIdle, so a target always gets an outcome.
		/// </summary>
		public void onTargetReached(Character character)
		{
			for (int i = 0; i < mTargetRules.Count; ++i)
			{
				if (mTargetRules[i].update(character))
				{
					return;
				}
			}
		}
	}
}
