using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    /**
     *  Builders do this
     */
    public class InteractionWork : InteractionConstruction
    {
        /// <summary>
        /// Instance generator used only for the accident roll; the injury amount below uses
        /// UnityEngine.Random instead.
        /// </summary>
        private System.Random mRandom;
        private float mRollDiceTime; //!< Eventually roll the dice to see if something bad has happened

        /**
         * Constructor
         */
        public InteractionWork()
        {
            mRandom = new System.Random();
        }

        /**
         * From Interaction
         */
        public override bool update(float timeStep)
        {
            Construction construction = mSelectable as Construction;

            // A true result from the base class ends the work before any of the checks below run.
            if (base.update(timeStep))
            {
                return true;
            }

            // Stop working during an emergency
            if (Singleton<DisasterManager>.getInstance().anyInProgress() && mTime > 16.25f)
            {
                return true;
            }

            // Work shouldn't last more than ~1 minute
            if (mTime > 65.0f)
            {
                return true;
            }

            // Are we mining on the asteroid?
            if (construction.hasFlag(Construction.Flags.Mine) && Singleton<Colony>.getInstance().getGameTime() > 1800.0f)
            {
                Human human = mCharacter as Human;

                if (human != null)
                {
                    // The timer accumulates only while the mining conditions hold, so time spent
                    // before then never counts toward a roll.
                    mRollDiceTime += timeStep;

                    // Roll accident check every 30 seconds while mining
                    if (mRollDiceTime > 30.0f)
                    {
                        mRollDiceTime = 0.0f;

                        // 1 in 40 chance for an accident!
                        if (mRandom.Next(0, 40) == 0)
                        {
                            onMiningAccident(human);
                        }
                    }
                }
            }

            // Keep working only while the construction is operational and the character is fit for work
            if (construction.isOperational() && mCharacter.isFitForWork())
            {
                return false;
            }

            return true;
        }

        /**
         * Something bad happened. An unlucky character has been injured by accident
         * @param human Character to injure
         */
        private void onMiningAccident(Human human)
        {
            // Suffer a fair amount of health damage if this happens
            mCharacter.decayIndicator(CharacterIndicator.Health, Random.Range(0.3f, 0.6f));

            // Immediately injure the character
            human.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionTraumaInjuries>());
        }

        /**
         * From Interaction
         */
        public override List<CharacterAnimation> getCharacterAnimations(Character character)
        {
            List<CharacterAnimation> characterAnimations = new List<CharacterAnimation>();
            characterAnimations.Add(new CharacterAnimation(CharacterAnimationType.Build, 1.0f));
            return characterAnimations;
        }
    }
}
