/*
 * Gives a character a looping Special1. Special1 sets a flag and plays a Special1Start one-shot,
 * after which the looping Special1 clip is queued. While the flag is set, continuous processing
 * re-applies Special1 whenever the state or direction has changed. StopSpecial1 clears the flag
 * and plays Special1End.
 */
using UnityEngine;

public class VellindoriaSkeletonAnimation : BaseCharacterSkeletonAnimation
{
    private bool IsPlayingSpecial1 = false;

    public override void Special1()
    {
        IsPlayingSpecial1 = true;
        ChangeToOneShootState(CharacterAnimationState.Special1Start);
    }

    public void StopSpecial1()
    {
        IsPlayingSpecial1 = false;
        ChangeToOneShootState(CharacterAnimationState.Special1End);
    }

    protected override void AddAnimationAfterOneshot(CharacterAnimationState state)
    {
        if(state == CharacterAnimationState.Special1Start)
        {
            // Queues Special1 looping on track 0 with no delay, picking the clip by state,
            // direction and phase.
            Skeleton.state.AddAnimation(0, CharacterAnimationNameTranslator.GetName(CharacterAnimationState.Special1, Direction, CurrentPhase), true, 0f);
        }
        else
        {
            base.AddAnimationAfterOneshot(state);
        }
    }

    protected override void ProcessingContinuesAnimation()
    {
        if(IsPlayingSpecial1)
        {
            // Returning early stops the loop restarting on every tick while it already plays in
            // the right direction.
            if(PlayingState == CharacterAnimationState.Special1 &&
                CurDirection == Direction)
            {
                return;
            }

            ApplyState(CharacterAnimationState.Special1, true);
        }
        else
        {
            base.ProcessingContinuesAnimation();
        }
    }
}
