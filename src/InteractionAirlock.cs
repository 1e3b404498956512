/*
 * Walks a character through an airlock as a timed stage machine, moving them between the
 * construction's four named points and playing door animations and sounds. Each frame only the
 * interaction at the front of the airlock's interaction list advances its stages; the others are
 * parked in Wait at a spot from getQueuePosition. A stage ends after just over one second of
 * accumulated time, and onStageDone, written per subclass as an exit or an entry sequence, picks
 * the next stage and target. The points are re-read by initPoints on both init and deserialize, so
 * subclasses set their first target only after base.init.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    /** Going through an airlock
     */
    public abstract class InteractionAirlock : InteractionConstruction
    {
        /// <summary>
        /// Clip names passed to construction.playAnimation, clamped on their last frame and played
        /// at AnimationSpeed; the exit and enter sequences open and close the two doors in opposite
        /// order.
        /// </summary>
        protected const string AnimationOpenInterior = "airlock_open_interior";
        protected const string AnimationCloseInterior = "airlock_close_interior";
        protected const string AnimationOpenExterior = "airlock_open_exterior";
        protected const string AnimationCloseExterior = "airlock_close_exterior";
        public const float AnimationSpeed = 3.0f;

        // Stages in the airlock process
        protected enum Stage
        {
            /// <summary>
            /// serialize saves stages as their integer value, so reordering or inserting members
            /// changes how existing saves load.
            /// </summary>
            Wait,
            GoEntry,
            GoChange,
            Change,
            GoDecompress,
            Decompress,
            Exit,
        }

        protected Stage mStage = Stage.GoChange; //!< Current stage
        protected Vector3 mEntryPoint; //!< Entry point
        protected Vector3 mChangePoint; //!< Change point
        protected Vector3 mDecompressionPoint; //!< Decompression point
        protected Vector3 mExitPoint; //!< Exit point
        /// <summary>
        /// Seconds spent in the current stage, counted only while this interaction is at the front;
        /// a stage ends once this passes 1.0, and it resets to 0 on each stage change.
        /// </summary>
        protected float mStageProgress; //!< Progress in one animation or waiting
        protected Vector3 mTarget; //!< Current walk target
        /// <summary>
        /// Records the last looping animation started, so update calls playWalkAnimation or
        /// playIdleAnimation only on a change rather than every frame.
        /// </summary>
        protected CharacterAnimationType mAnimationType; //! Current animation type

        /**
         * Constructor
         */
        protected InteractionAirlock()
        {
        }

        /**
         * From Interaction
         */
        public override List<CharacterAnimation> getCharacterAnimations(Character character)
        {
            return null; // Walk animation used internally
        }

        /**
         * From Interaction
         */
        protected override void serialize(XmlNode parent, string name)
        {
            base.serialize(parent, name);

            // Relies on base.serialize having appended this interaction's node as the parent's
            // last child.
            XmlNode node = parent.LastChild;
            Serialization.serializeInt(node, "stage", (int)mStage);
            Serialization.serializeFloat(node, "stage-progress", mStageProgress);
            Serialization.serializeVector3(node, "target", mTarget);
        }

        /**
         * From Interaction
         */
        protected override void init(Character character, Selectable construction)
        {
            base.init(character, construction);

            initPoints();
        }

        /**
         * From Interaction
         */
        protected override void deserialize(XmlNode node)
        {
            base.deserialize(node);

            mStage = (Stage)Serialization.deserializeInt(node["stage"]);
            mStageProgress = Serialization.deserializeFloat(node["stage-progress"]);
            mTarget = Serialization.deserializeVector3(node["target"]);
            // The points are not saved but re-read from the construction; initPoints also restarts
            // the walk animation, so a loaded character walks until update switches to idle at the
            // target.
            initPoints();
        }

        /**
         * Initialize important points in the construction
         */
        private void initPoints()
        {
            // Assumes the selectable is a Construction that has all four named points; their world
            // positions are captured at init and load time.
            Construction construction = mSelectable as Construction;
            mEntryPoint = construction.getPoint("entry_point").position;
            mChangePoint = construction.getPoint("change_point").position;
            mDecompressionPoint = construction.getPoint("decompression_point").position;
            mExitPoint = construction.getPoint("exit_point").position;
            mCharacter.playWalkAnimation();
            mAnimationType = CharacterAnimationType.Walk;
        }

        /**
         * Get whether the character is waiting for their turn to walk in
         * @return Waiting state
         */
        public bool isWaiting()
        {
            // True while another interaction is ahead in the queue; at the front, Wait lasts one
            // update, because update calls onStageDone at once for that stage.
            return mStage == Stage.Wait;
        }

        /**
         * Get the construction that we're going through
         * @return Construction
         */
        public Construction getAirlock()
        {
            return mSelectable as Construction;
        }

        /**
         * From Interaction
         */
        public override bool update(float timeStep)
        {
            if (base.update(timeStep))
            {
                return true;
            }

            Construction construction = mSelectable as Construction;

            // No power while waiting: give up
            if (construction != null && !construction.isPowered() && mStage == Stage.Wait)
            {
                // Only a character still queued gives up on an unpowered airlock; one already
                // cycling carries on.
                return true;
            }

            if (mSelectable.getFirstInteraction() == this)
            {
                mStageProgress += timeStep;

                // Change stage if current one timer elapsed
                if (mStageProgress > 1.0f || mStage == Stage.Wait)
                {
                    // Captured before onStageDone because neither subclass moves away from Exit;
                    // the final handler runs once and the interaction then ends.
                    bool finished = mStage == Stage.Exit;
                    onStageDone();
                    mStageProgress = 0.0f;

                    // Finished
                    if (finished)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Not first so wait in line
                mStage = Stage.Wait;
                // Queued interactions are forced back to Wait and retargeted every frame from
                // their current index, so their spot follows the index as it changes.
                mTarget = getQueuePosition(mSelectable.getInteractionIndex(this));
            }

            // Movement
            Vector3 toTarget = mTarget - mCharacter.getPosition();
            float toTargetMagnitude = toTarget.magnitude;
            // Moves at 4 units per second without overshooting: with timeStep 0.1 and the target
            // 0.3 away, min(0.4, 0.3) lands exactly on it.
            float distance = Mathf.Min(4.0f * timeStep, toTargetMagnitude);
            const float Threshold = 0.25f;

            // Within 0.25 units counts as arrived, so the character stops stepping and idles.
            if (toTargetMagnitude > Threshold)
            {
                Vector3 direction;

                // If right beside the door then face it
                if (mStage == Stage.Wait && toTargetMagnitude < 1.0f)
                {
                    // A waiting character within one unit of its queue spot turns to face the
                    // airlock itself rather than the spot.
                    direction = MathUtil.flatDirection(mSelectable.getPosition() - mCharacter.getPosition());
                }
                else
                {
                    direction = MathUtil.flatDirection(toTarget);
                }

                Vector3 oldDirection = mCharacter.getDirection();
                mCharacter.setPosition(mCharacter.getPosition() + toTarget.normalized * distance);
                // Turns at up to 2π radians per second, a full turn per second.
                mCharacter.setDirection(Vector3.RotateTowards(oldDirection, direction, 2.0f * Mathf.PI * timeStep, 0.1f));

                if (mAnimationType != CharacterAnimationType.Walk)
                {
                    mAnimationType = CharacterAnimationType.Walk;
                    mCharacter.playWalkAnimation();
                }
            }
            else
            {
                if (mStage == Stage.GoEntry)
                {
                    // Arrival ends GoEntry early: progress at 1.0 passes the threshold once the
                    // next update adds a positive timeStep; otherwise, like every stage, it ends
                    // by the timer.
                    mStageProgress = 1.0f;
                }

                if (mAnimationType != CharacterAnimationType.Idle)
                {
                    mAnimationType = CharacterAnimationType.Idle;
                    mCharacter.playIdleAnimation(CharacterAnimation.PlayMode.CrossFade);
                }
            }

            return false;
        }

        /**
         * From Interaction
         */
        public override Construction getCurrentConstruction()
        {
            return getAirlock();
        }

        /**
         * Do stuff after a stage has finished. Use this to change stage, open doors, etc
         */
        protected abstract void onStageDone();

        /**
         * Get the position in queue for the i'th character to interact with the construction
         * @param i Interaction index
         */
        protected abstract Vector3 getQueuePosition(int i);

        /**
         * From Interaction
         */
        public override void destroy()
        {
            base.destroy();
        }
    }

    /**
     * Exiting through an airlock
     */
    public class InteractionAirlockExit : InteractionAirlock
    {
        /**
         * Constructor
         */
        public InteractionAirlockExit()
        {
        }

        /**
         * From Interaction
         */
        protected override void init(Character character, Selectable construction)
        {
            base.init(character, construction);

            // Set after base.init because mChangePoint is filled only by initPoints during that
            // call.
            mStage = Stage.GoChange;
            mTarget = mChangePoint;
        }

        /**
         * From InteractionAirlock
         */
        protected override void onStageDone()
        {
            Construction construction = mSelectable as Construction;

            // Exit order: walk to the change point and pause, then switch location, lower the
            // construction's oxygen by 10 and open the interior door, walk to the decompression
            // point, close it, open the exterior door and walk out, then close it behind.
            switch (mStage)
            {
                case Stage.Wait:
                    mStage = Stage.GoChange;
                    mTarget = mChangePoint;
                    break;
                case Stage.GoChange:
                    mStage = Stage.Change;
                    break;
                case Stage.Change:
                    mCharacter.switchLocation();
                    construction.decreaseOxygen(10.0f);
                    mStage = Stage.GoDecompress;
                    construction.playAnimation(AnimationOpenInterior, WrapMode.ClampForever, AnimationSpeed);
                    mTarget = mDecompressionPoint;
                    break;
                case Stage.GoDecompress:
                    mStage = Stage.Decompress;
                    construction.playAnimation(AnimationCloseInterior, WrapMode.ClampForever, AnimationSpeed);
                    break;
                case Stage.Decompress:
                    mStage = Stage.Exit;
                    construction.playAnimation(AnimationOpenExterior, WrapMode.ClampForever, AnimationSpeed);
                    construction.playSound(SoundList.getInstance().AirlockOpen);
                    mTarget = mExitPoint + MathUtil.randFlatVector(0.5f); // Random little offset to spread out characters
                    break;
                case Stage.Exit:
                    construction.playAnimation(AnimationCloseExterior, WrapMode.ClampForever, AnimationSpeed);
                    construction.playSound(SoundList.getInstance().AirlockClose);
                    break;
            }
        }

        /**
         * From InteractionAirlock
         */
        protected override Vector3 getQueuePosition(int i)
        {
            Transform transform = mSelectable.getTransform();
            // Spot i lies i units along the airlock's forward axis from the entry point, shifted
            // one unit right; for i = 2 that is entryPoint + 2·forward + right.
            return mEntryPoint + transform.forward * i + transform.right;
        }
    }

    public class InteractionAirlockEnter : InteractionAirlock
    {
        /**
         * Constructor
         */
        public InteractionAirlockEnter()
        {
        }

        /**
         * From Interaction
         */
        protected override void init(Character character, Selectable construction)
        {
            base.init(character, construction);

            // Entering starts from mExitPoint and runs the exit route's points in reverse.
            mStage = Stage.GoEntry;
            mTarget = mExitPoint;
        }

        /**
         * From InteractionAirlock
         */
        protected override void onStageDone()
        {
            Construction construction = mSelectable as Construction;

            // Entry order: open the exterior door on arrival, walk to the decompression point,
            // close it, open the interior door and walk to the change point, close it, then switch
            // location and walk to the entry point. Exit has no case, so the last stage ends with
            // no door action.
            switch (mStage)
            {
                case Stage.Wait:
                    mStage = Stage.GoEntry;
                    mTarget = mExitPoint;
                    break;
                case Stage.GoEntry:
                    construction.playAnimation(AnimationOpenExterior, WrapMode.ClampForever, AnimationSpeed);
                    construction.playSound(SoundList.getInstance().AirlockOpen);
                    mStage = Stage.GoDecompress;
                    mTarget = mDecompressionPoint;
                    break;
                case Stage.GoDecompress:
                    mStage = Stage.Decompress;
                    construction.playAnimation(AnimationCloseExterior, WrapMode.ClampForever, AnimationSpeed);
                    construction.playSound(SoundList.getInstance().AirlockClose);
                    break;
                case Stage.Decompress:
                    mStage = Stage.GoChange;
                    construction.playAnimation(AnimationOpenInterior, WrapMode.ClampForever, AnimationSpeed);
                    mTarget = mChangePoint;
                    break;
                case Stage.GoChange:
                    mStage = Stage.Change;
                    construction.playAnimation(AnimationCloseInterior, WrapMode.ClampForever, AnimationSpeed);
                    break;
                case Stage.Change:
                    mCharacter.switchLocation();
                    mStage = Stage.Exit;
                    mTarget = mEntryPoint + MathUtil.randFlatVector(0.5f); // Random little offset to spread out characters
                    break;
            }
        }

        /**
         * From InteractionAirlock
         */
        protected override Vector3 getQueuePosition(int i)
        {
            Transform transform = mSelectable.getTransform();
            // Mirrors the exit queue: spot i lies i units against the forward axis from the exit
            // point, plus one unit right.
            return mExitPoint - transform.forward * i + transform.right;
        }
    }
}
