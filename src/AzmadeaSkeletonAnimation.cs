/*
 * Extends the shared character skeleton animation with this character's jump, landing, heal shot,
 * defence stand, pumping stand and poison volley moves. Each public move starts a one-shot state,
 * and AddAnimationAfterOneshot queues the loop that follows it on track 0. StateStarted records
 * which stand loop is running, and ProcessingContinuesAnimation keeps that loop alive in place of
 * the base idle or walk handling. Finished one-shot states and named Spine events are turned into
 * C# events that gameplay code subscribes to.
 */
using System;
using Spine;

public class AzmadeaSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    /// <summary>
    /// True while the defence loop is the animation that last started; set only in StateStarted and
    /// checked first in ProcessingContinuesAnimation.
    /// </summary>
    private bool isDefenceStand;
    /// <summary>
    /// True while the pumping loop last started; both flags come from one state value, so at most
    /// one of them is true.
    /// </summary>
    private bool isPumpingStand;

    public event Action LandingEnded;
    public event Action LandingBlast;
    public event Action JumpEnded;
    public event Action Jump;
    public event Action HealShootEnded;
    public event Action HealStartStandEnded;
    public event Action PumpingStartStandEnded;
    public event Action PumpingEndStandEnded;
    public event Action PoisonVolleyEnded;
    public event Action DeathFallDone;

    /// <summary>
    /// Critical hits reuse the normal attack animation; there is no separate critical clip here.
    /// </summary>
    public override void CriticalAttack()
    {
        Attack();
    }

    public void JumpStart()
    {
        ChangeToOneShootState(CharacterAnimationState.Jump);
    }

    public void LandingFromTheSky()
    {
        ChangeToOneShootState(CharacterAnimationState.Landing);
    }

    public void HealShoot()
    {
        ChangeToOneShootState(CharacterAnimationState.HealShoot);
    }

    public void DefenseStand()
    {
        ChangeToOneShootState(CharacterAnimationState.StartStand);
    }

    public void CancelDefenseStand()
    {
        ChangeToOneShootState(CharacterAnimationState.EndStand);
    }

    public void PumpingStand()
    {
        ChangeToOneShootState(CharacterAnimationState.StartPumpingStand);
    }

    public void CancelPumpingStand()
    {
        ChangeToOneShootState(CharacterAnimationState.EndPumpingStand);
    }

    public void PoisonVolley()
    {
        ChangeToOneShootState(CharacterAnimationState.Volley);
    }

    /// <summary>
    /// Only sets the base flag; unlike the other moves it starts no one-shot state here.
    /// </summary>
    public override void Stun()
    {
        isStun = true;
    }

    protected override void ProcessingContinuesAnimation()
    {
        // Defence wins if both flags were set. The loop is left running when it already plays in
        // the current facing, so it is not restarted on every call; it is reapplied only when the
        // state or the direction has changed.
        if (isDefenceStand)
        {
            if (PlayingState == CharacterAnimationState.LoopStand
                && CurDirection == Direction)
            {
                return;
            }

            ApplyState(CharacterAnimationState.LoopStand, true);
        }
        else if(isPumpingStand)
        {
            if (PlayingState == CharacterAnimationState.LoopPumpingStand
                && CurDirection == Direction)
            {
                return;
            }

            ApplyState(CharacterAnimationState.LoopPumpingStand, true);
        }
        else
        {
            // Without an active stand loop the base class decides the continuous animation.
            base.ProcessingContinuesAnimation();
        }
    }

    protected override void AddAnimationAfterOneshot(CharacterAnimationState state)
    {
        // Spine AddAnimation queues on track 0 after the current entry, looping, with zero delay,
        // so the stand loop begins as soon as the one-shot ends. A heal shot also returns to the
        // defence loop.
        if (state == CharacterAnimationState.StartStand ||
            state == CharacterAnimationState.HealShoot)
        {
            Skeleton.state.AddAnimation(
                0,
                CharacterAnimationNameTranslator.GetName(CharacterAnimationState.LoopStand, Direction, CurrentPhase),
                true,
                0.0f);
        }
        else if (state == CharacterAnimationState.StartPumpingStand ||
                 state == CharacterAnimationState.EndPumpingStand)
        {
            // Queues the pumping loop the same way.
            Skeleton.state.AddAnimation(
                0,
                CharacterAnimationNameTranslator.GetName(CharacterAnimationState.LoopPumpingStand, Direction, CurrentPhase),
                true,
                0.0f);
        }
        else
        {
            // Other states, EndStand included, get the base follow-up.
            base.AddAnimationAfterOneshot(state);
        }
    }

    protected override void StateStarted(AnimationState state, int trackIndex)
    {
        base.StateStarted(state, trackIndex);
        // Recomputed on every started animation, so starting any other state clears both flags.
        isDefenceStand = (GetAnimationState(state) == CharacterAnimationState.LoopStand);
        isPumpingStand = (GetAnimationState(state) == CharacterAnimationState.LoopPumpingStand);
    }

    protected override void AnimatedStateEnd(CharacterAnimationState finishedState, CharacterDirection finishedDirection)
    {
        // Only these one-shots raise this class's events, and the end of StartStand raises
        // HealStartStandEnded. Any other finished state, EndStand included, goes to the base
        // handler.
        switch (finishedState)
        {
            case CharacterAnimationState.Landing:
                OnLandingEnded();
                break;
            case CharacterAnimationState.Jump:
                OnJumpEnded();
                break;
            case CharacterAnimationState.HealShoot:
                OnHealShootEnded();
                break;
            case CharacterAnimationState.StartStand:
                OnHealStartStandEnded();
                break;
            case CharacterAnimationState.StartPumpingStand:
                OnPumpingStartStandEnded();
                break;
            case CharacterAnimationState.EndPumpingStand:
                OnPumpingEndStandEnded();
                break;
            case CharacterAnimationState.Volley:
                OnPoisonVolleyEnded();
                break;
            default:
                base.AnimatedStateEnd(finishedState, finishedDirection);
                break;
        }
    }

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Event eventContext)
    {
        // Base handling runs first. Then Spine event names from the skeleton data are matched, and
        // unknown names are ignored.
        base.DoAnimationEvent(eventState, eventDirection, eventContext);
        switch (eventContext.Data.Name)
        {
            case "animEventLandingBlast":
                OnLandingBlast();
                break;
            case "animEventJump":
                OnJump();
                break;
            case "animEventDeathFall":
                // Death-fall completion comes from an animation event, not from the end of a
                // state.
                OnDeathFallDone();
                break;
        }
    }

    protected virtual void OnJumpEnded()
    {
        // Copying the delegate to a local means a subscriber removed between the null check and
        // the call cannot cause a NullReferenceException; the other raisers follow the same
        // pattern.
        var handler = JumpEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnLandingEnded()
    {
        var handler = LandingEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnLandingBlast()
    {
        var handler = LandingBlast;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnJump()
    {
        var handler = Jump;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnHealShootEnded()
    {
        var handler = HealShootEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnHealStartStandEnded()
    {
        var handler = HealStartStandEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnPumpingStartStandEnded()
    {
        var handler = PumpingStartStandEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnPumpingEndStandEnded()
    {
        var handler = PumpingEndStandEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnPoisonVolleyEnded()
    {
        var handler = PoisonVolleyEnded;
        if (handler != null)
        {
            handler();
        }
    }

    protected virtual void OnDeathFallDone()
    {
        var handler = DeathFallDone;
        if (handler != null)
        {
            handler();
        }
    }
}
