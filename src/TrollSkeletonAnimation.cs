using System;

/// <summary>
/// Troll animation: the special 3 start marker takes the hunting net in hand, the special 3 event
/// throws it.
/// </summary>
public class TrollSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    /// <summary>
    /// Skeleton bone that holds the net between the start marker and the throw.
    /// </summary>
    public string HuntingNetAttachBone = "net";

    public event Action AnimEventOnSpecial3Start;

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Spine.Event eventContext)
    {
        base.DoAnimationEvent(eventState, eventDirection, eventContext);

        if (eventContext.Data.Name == CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack3Start)
        {
            OnAnimEventOnSpecial3Start();
        }
    }

    protected virtual void OnAnimEventOnSpecial3Start()
    {
        var handler = AnimEventOnSpecial3Start;
        if (handler != null)
            handler();
    }
}
