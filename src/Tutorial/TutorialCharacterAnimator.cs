/*
 * Drives a tutorial character's Spine skeleton through the generic wrapper, converting between
 * states and animation names with the translator. Emotion1 plays as a one-shot, after which
 * looping Idle is queued on track 0; continuous processing reapplies looping Idle whenever another
 * state is playing.
 */
using UnityEngine;
using Spine;

namespace Tutorial
{
    public class TutorialCharacterAnimator : SkeletonAnimationWrapper<TutorialCharacterAnimationState>
    {
        public void Emotion1()
        {
            ChangeToOneShootState(TutorialCharacterAnimationState.Emotion1);
        }

        protected override void SetStartState()
        {
        }

        protected override void ProcessingContinuesAnimation()
        {
            if (PlayingState != TutorialCharacterAnimationState.Idle)
            {
                ApplyState(TutorialCharacterAnimationState.Idle, true);
            }
        }

        protected override void DoAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
        {
        }

        protected override void AddAnimationAfterOneshot(TutorialCharacterAnimationState state)
        {
            // Ignores its argument: whatever one-shot played, looping Idle is queued on track 0
            // with zero delay.
            Skeleton.state.AddAnimation(0, TutorialCharacterAnimationNameTranslator.GetName(TutorialCharacterAnimationState.Idle), true, 0);
        }

        protected override TutorialCharacterAnimationState GetAnimationState(Spine.AnimationState state)
        {
            // Reads the animation on track 0 and converts its name, so unrecognized animations
            // report as Disable.
            return TutorialCharacterAnimationNameTranslator.GetState(state.GetCurrent(0).animation.name);
        }

        protected override string GetAnimationName(TutorialCharacterAnimationState state)
        {
            return TutorialCharacterAnimationNameTranslator.GetName(state);
        }
    }
}
