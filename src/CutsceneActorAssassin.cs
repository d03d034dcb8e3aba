/*
 * Gives a cutscene character a blink move that teleports it to a set spot and facing. BlinkTo
 * stores the target, starts the Special3 animation and waits until the animator leaves that state.
 * Two animation events fire during that animation. The start event plays an effect at the old
 * spot, and the main event moves the actor, turns it and plays an end effect. Attach must have run
 * for those events to reach the handlers, and Dettach unhooks them.
 */
using UnityEngine;
using System.Collections;

public class CutsceneActorAssassin : CutsceneActorCharacter
{
    public static Vector3 BubbleOffset = new Vector3(0f, 3f, 0f);

    public UnityBone.BoneManager BoneManager = null;
    public ArcherEffects AssassinEffects = null;

    /// <summary>
    /// Written by BlinkTo and read by OnBlinkEvent when the animation event fires; stays at zero
    /// until BlinkTo runs.
    /// </summary>
    private Vector3 BlinkTargetPosition;
    private Vector3 BlinkTargetDirection;

    protected override void Awake()
    {
        base.Awake();
        BodyAnimator.Direction = CharacterDirection.Right;
        // Taken from the same GameObject; both blink handlers read their effect names from it.
        AssassinEffects = GetComponent<ArcherEffects>();
    }

    public ArcherSkeletonAnimation AssassinAnimator
    {
        // The as-cast gives null when BodyAnimator is not an ArcherSkeletonAnimation.
        get { return BodyAnimator as ArcherSkeletonAnimation; }
    }

    public override void Attach()
    {
        base.Attach();
        // Without these subscriptions BlinkTo still plays Special3, but the actor never moves and
        // no effects play.
        AssassinAnimator.AnimEventOnSpecial3Start += OnBlinkStartEvent;
        AssassinAnimator.AnimEventOnSpecial3 += OnBlinkEvent;
    }

    public override void Dettach()
    {
        base.Dettach();
        AssassinAnimator.AnimEventOnSpecial3Start -= OnBlinkStartEvent;
        AssassinAnimator.AnimEventOnSpecial3 -= OnBlinkEvent;
    }

    public IEnumerator PlaySpecial1()
    {
        BodyAnimator.Special1();
        // Yields one frame per pass until the animator leaves Special1, so a caller yielding on
        // this coroutine resumes after the animation ends.
        while(BodyAnimator.CurrentState == CharacterAnimationState.Special1)
        {
            yield return 0;
        }
    }

    public IEnumerator BlinkTo(Vector3 targetPosition, Vector3 targetDirection)
    {
        BlinkTargetPosition = targetPosition;
        BlinkTargetDirection = targetDirection;
        BodyAnimator.Special3();
        while(BodyAnimator.CurrentState == CharacterAnimationState.Special3)
        {
            yield return 0;
        }
        // Runs once Special3 has ended, which is after OnBlinkEvent has already moved the actor.
        CancelMovement();
    }

    private void OnBlinkStartEvent()
    {
        EffectsManager.PlayEffect(AssassinEffects.BlinkStart.EffectName, 
            transform.position, 
            new OneShotEffect.EffectParams(TurnedRight));
    }

    private void OnBlinkEvent()
    {
        // The teleport happens at this event's frame of the animation, not when BlinkTo is called.
        transform.position = BlinkTargetPosition;
        UpdateDesiredDirection(BlinkTargetDirection);
        EffectsManager.PlayEffect(AssassinEffects.BlinkEnd.EffectName,
            transform.position,
            new OneShotEffect.EffectParams(TurnedRight));
    }
}
