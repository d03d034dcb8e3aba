using Common;

namespace Miscellaneous.Effects.SpineEffects
{
    /// <summary>
    /// Effect drawn by a Spine animation on the same object; subclasses choose the part to play
    /// and react to AnimationEnd.
    /// </summary>
    public abstract class BaseSpineEffect : EffectPlayerBase
    {
        protected EffectSkeletonAnimation SkeletonAnimation { get; private set; }

        protected virtual void Awake()
        {
            SkeletonAnimation = GetComponent<EffectSkeletonAnimation>();
            SkeletonAnimation.AnimationEnd += AnimationEnd;
        }

        protected virtual void AnimationEnd(object sender, EventArgs<EffectAnimationState> e)
        {
        }
    }
}
