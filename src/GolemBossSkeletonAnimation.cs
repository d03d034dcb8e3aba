/*
 * Adds a summoning mode to the golem boss's skeleton controller, tracked by IsInSummoningState.
 * SwitchSummoningState(true) sets the flag and requests Special1Start as a one-shot; while the
 * flag is set, ProcessingContinuesAnimation keeps Special1 looping instead of the base behaviour.
 * SwitchSummoningState(false) only requests Special1End; the flag is cleared in
 * AddAnimationAfterOneshot, which then queues a looping Idle.
 */
using Common;

public class GolemBossSkeletonAnimation : BaseCharacterSkeletonAnimation 
{
    #region PUBLIC_PROPERTIES

    public bool IsInSummoningState { get; private set; }

    #endregion

    #region PUBLIC_API

    public void SwitchSummoningState(bool summoning)
    {
        if (summoning)
        {
            // Calling with true while already summoning does nothing, so the start clip is not
            // restarted.
            if (!IsInSummoningState)
            {
                IsInSummoningState = true;
                ChangeToOneShootState(CharacterAnimationState.Special1Start);
            }
        }
        else if (IsInSummoningState)
        {
            ChangeToOneShootState(CharacterAnimationState.Special1End);
        }
    }

    #endregion

    #region PROTECTED

    protected override void ProcessingContinuesAnimation()
    {
        if (IsInSummoningState)
        {
            // if animation already playing
            if (PlayingState == CharacterAnimationState.Special1 &&
                CurDirection == Direction)
                return;

            // Reached only when Special1 is not playing or the facing has changed; looping keeps
            // it repeating until summoning ends.
            ApplyState(CharacterAnimationState.Special1, true);
        }
        else
        {
            base.ProcessingContinuesAnimation();
        }
    }

    protected override void AddAnimationAfterOneshot(CharacterAnimationState state)
    {
        if (state == CharacterAnimationState.Special4Start)
        {
            Skeleton.state.AddAnimation(0,
                                        CharacterAnimationNameTranslator.GetName(CharacterAnimationState.Special1, Direction, CurrentPhase),
                                        true,
                                        0f);
        }
        else if (state == CharacterAnimationState.Special1End)
        {
            // The flag is cleared here rather than in SwitchSummoningState, so the Special1 loop
            // stays in control until the end clip has been applied.
            IsInSummoningState = false;
            Skeleton.state.AddAnimation(0,
                                        CharacterAnimationNameTranslator.GetName(CharacterAnimationState.Idle, Direction, CurrentPhase),
                                        true,
                                        0f);
        }
        else
        {
            base.AddAnimationAfterOneshot(state);
        }
    }

    #endregion
}
