/*
 * Drives the effect's Spine skeleton through the wrapper base. End requests a one-shot of the
 * "end" clip, and the last two overrides map states to clip names and back. The other overrides
 * are empty, so this class adds no start state, follow-up animation or event handling.
 */
using Spine;

namespace Miscellaneous.Effects.SpineEffects
{
    /// <summary>
    /// Spine animation of an effect: nothing plays until End plays the "end" animation once;
    /// AnimationEnd tells when it is over.
    /// </summary>
    public class EffectSkeletonAnimation : SkeletonAnimationWrapper<EffectAnimationState>
    {
        private const string EndAnimationName = "end";

        public void End()
        {
            ChangeToOneShootState(EffectAnimationState.End);
        }

        protected override void SetStartState()
        {
        }

        protected override void AddAnimationAfterOneshot(EffectAnimationState state)
        {
        }

        protected override void ProcessingContinuesAnimation()
        {
        }

        protected override void DoAnimationEvent(AnimationState state, int trackIndex, Event e)
        {
        }

        protected override EffectAnimationState GetAnimationState(AnimationState state)
        {
            var current = state.GetCurrent(0);
            // Only track 0 is read. An empty track, or any clip other than "end", reads as Idle.
            return current != null && current.animation.name == EndAnimationName
                ? EffectAnimationState.End
                : EffectAnimationState.Idle;
        }

        protected override string GetAnimationName(EffectAnimationState state)
        {
            // Idle has no clip, so it maps to null and only End yields a name.
            return state == EffectAnimationState.End ? EndAnimationName : null;
        }
    }
}
