/*
 * Extends the hero skeleton animation with the Viking's looping states. Special2 raises IsJugger,
 * and SpecialEx plays a one-shot start clip whose looping Special4 clip is queued afterwards.
 * ProcessingContinuesAnimation then holds the looping state until VikingHeroController calls
 * CancelJugger or CancelAnvilStorm. A Spine event also raises AnimEventOnSpecial1Start.
 */
using UnityEngine;

public class VikingSkeletonAnimation : HeroSkeletonAnimation
{
    private const string VikingWeaponAxePhase = "Axe";

    public float Attack2Chance01 = 0.3f;

    public bool IsJugger { get; private set; }
    public int JuggerType
    {
        get { return juggerType; }
        // The value is clamped to 0..2. For example, level 5 gives 4, which becomes 2, and level 0
        // gives -1, which becomes 0.
        set { juggerType = Mathf.Clamp(value, 0, 2); }
    }

    bool isAnvilStrom;
    bool isWinPlaying;
    int juggerType;

    public event System.EventHandler AnimEventOnSpecial1Start;

    public override string WeaponBone
    {
        // The weapon bone depends on the current phase.
        get { return CurrentPhase == VikingWeaponAxePhase ? "axe" : "weapon"; }
    }

    public override void Special2()
    {
        // This only sets the flag without calling the base; the looping Jugger state is applied in
        // ProcessingContinuesAnimation.
        IsJugger = true;
    }

    public void CancelJugger()
    {
        IsJugger = false;
    }

    public override void SpecialEx()
    {
        isAnvilStrom = true;
        ChangeToOneShootState(CharacterAnimationState.Special4Start);
    }

    public void CancelAnvilStorm()
    {
        isAnvilStrom = false;
    }

    protected override void ProcessingContinuesAnimation()
    {
        // Once the Win one-shot has finished, this method returns early, and this class does not
        // reset isWinPlaying.
        if (isWinPlaying)
            return;

        if (IsJugger)
        {
            CharacterAnimationState juggerState;
            // JuggerType 0 maps to Special2, 1 to Special2_1 and 2 to Special2_2.
            switch (JuggerType)
            {
                case 1:
                    juggerState = CharacterAnimationState.Special2_1;
                    break;
                case 2:
                    juggerState = CharacterAnimationState.Special2_2;
                    break;
                default:
                    juggerState = CharacterAnimationState.Special2;
                    break;
            }
            // The state is reapplied only when the playing state or the direction has changed.
            if (PlayingState == juggerState && CurDirection == Direction)
                return;
            ApplyState(juggerState, true);
        }
        else if (isAnvilStrom)
        {
            if (PlayingState == CharacterAnimationState.Special4 && CurDirection == Direction)
                return;
            ApplyState(CharacterAnimationState.Special4, true);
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
            // After the storm's start clip, the looping Special4 clip is queued on track 0 for the
            // current direction and phase.
            Skeleton.state.AddAnimation(0, CharacterAnimationNameTranslator.GetName(CharacterAnimationState.Special4, Direction, CurrentPhase), true, 0);
        }
        else if (state == CharacterAnimationState.Win)
        {
            this.isWinPlaying = true;
        }
        else
        {
            base.AddAnimationAfterOneshot(state);
        }
    }

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Spine.Event eventContext)
    {
        // The base handling runs first; then the special-attack start event is raised.
        base.DoAnimationEvent(eventState, eventDirection, eventContext);

        if (eventContext.Data.Name == CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack1Start)
        {
            OnAnimEventOnSpecial1Start();
            return;
        }
    }

    protected virtual void OnAnimEventOnSpecial1Start()
    {
        var eh = this.AnimEventOnSpecial1Start;
        if (eh != null)
            eh(this, System.EventArgs.Empty);
    }
}
