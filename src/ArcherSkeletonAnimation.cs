/*
 * Adds two archer events to the hero Spine animation. Each animation event first gets the base
 * handling. Its name is then matched against the start markers of special attacks 2 and 3, and the
 * matching C# event is raised, so listeners learn the frame where a heavy shot or blink begins.
 */
using System;
using Spine;

/// <summary>
/// Archer hero animation: besides the hero events it raises the start markers of the heavy shot
/// (special 2) and of the blink (special 3).
/// </summary>
public class ArcherSkeletonAnimation : HeroSkeletonAnimation
{
    public event Action AnimEventOnSpecial2Start;
    public event Action AnimEventOnSpecial3Start;

    public override string WeaponBone
    {
        get { return "bow"; }
    }

    protected override void DoAnimationEvent(CharacterAnimationState eventState, CharacterDirection eventDirection, Event eventContext)
    {
        base.DoAnimationEvent(eventState, eventDirection, eventContext);

        switch (eventContext.Data.Name)
        {
            case CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack2Start:
                OnAnimEventOnSpecial2Start();
                break;
            case CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack3Start:
                OnAnimEventOnSpecial3Start();
                break;
        }
    }

    protected virtual void OnAnimEventOnSpecial2Start()
    {
        // The delegate is copied before the null check, so a listener removed between the check
        // and the call cannot leave a null to invoke.
        var handler = AnimEventOnSpecial2Start;
        if (handler != null)
            handler();
    }

    protected virtual void OnAnimEventOnSpecial3Start()
    {
        var handler = AnimEventOnSpecial3Start;
        if (handler != null)
            handler();
    }
}
