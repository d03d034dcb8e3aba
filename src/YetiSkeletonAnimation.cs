using System;

/// <summary>
/// Yeti animation: special 1 is the rage cast (the base AnimEventOnSpecial1 applies it) and special
/// 3 the total rush, whose attack event raises TotalRushStart.
/// </summary>
public class YetiSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    public event EventHandler TotalRushStart;

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Spine.Event eventContext)
    {
        base.DoAnimationEvent(eventState, eventDirection, eventContext);

        if (eventContext.Data.Name == CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack3)
        {
            OnTotalRushStart();
        }
    }

    protected virtual void OnTotalRushStart()
    {
        var handler = TotalRushStart;
        if (handler != null)
            handler(this, EventArgs.Empty);
    }
}
