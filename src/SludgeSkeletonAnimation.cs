using System;
using Spine;

/// <summary>
/// Sludge animation. The sludge is either up (it can shoot and be hit) or hidden in the ground (it
/// can move); Appear and Disappear play the transitions between the two. Its blast death raises
/// DeathBlast at the blast marker.
/// </summary>
public class SludgeSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    private const string AnimationEventDeathBlast = "animEventDeathBlast";

    private enum Visibility
    {
        Appeared,
        Disappearing,
        Disappeared,
        Appearing
    }

    private Visibility visibility = Visibility.Appeared;
    private bool deathBlastPending;

    public event Action DeathBlast;

    public bool IsAppeared()
    {
        return visibility == Visibility.Appeared;
    }

    public bool IsDisappeared()
    {
        return visibility == Visibility.Disappeared;
    }

    public void Appear()
    {
        visibility = Visibility.Appearing;
        ChangeToOneShootState(CharacterAnimationState.Appear);
    }

    public void Disappear()
    {
        visibility = Visibility.Disappearing;
        ChangeToOneShootState(CharacterAnimationState.Disappear);
    }

    /// <summary>
    /// Death variant whose animation blows the sludge up; DeathBlast fires once, at the marker or,
    /// failing that, when the animation ends.
    /// </summary>
    public void DeathWithBlast()
    {
        deathBlastPending = true;
        ChangeToOneShootState(CharacterAnimationState.Death2);
        IsDead = true;
    }

    /// <summary>
    /// While hidden nothing is shown, so the last frame of the disappear animation stays.
    /// </summary>
    protected override void ProcessingContinuesAnimation()
    {
        if (visibility == Visibility.Disappeared)
            return;

        base.ProcessingContinuesAnimation();
    }

    protected override void AddAnimationAfterOneshot(CharacterAnimationState state)
    {
        // Going under ground queues no idle, which would show the sludge above it again.
        if (state == CharacterAnimationState.Disappear)
            return;

        base.AddAnimationAfterOneshot(state);
    }

    protected override void AnimatedStateEnd(CharacterAnimationState finishedState, CharacterDirection finishedDirection)
    {
        switch (finishedState)
        {
            case CharacterAnimationState.Disappear:
                visibility = Visibility.Disappeared;
                break;
            case CharacterAnimationState.Appear:
                visibility = Visibility.Appeared;
                break;
            case CharacterAnimationState.Death2:
                OnDeathBlast();
                base.AnimatedStateEnd(finishedState, finishedDirection);
                break;
            default:
                base.AnimatedStateEnd(finishedState, finishedDirection);
                break;
        }
    }

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Event eventContext)
    {
        base.DoAnimationEvent(eventState, eventDirection, eventContext);

        if (eventContext.Data.Name == AnimationEventDeathBlast)
        {
            OnDeathBlast();
        }
    }

    protected virtual void OnDeathBlast()
    {
        if (!deathBlastPending)
            return;
        deathBlastPending = false;

        var handler = DeathBlast;
        if (handler != null)
            handler();
    }
}
