/*
 * Extends the character skeleton controller with two C# events, raised when Spine fires the
 * special-attack-1 or special-attack-2 start events. The DoAnimationEvent override lets the base
 * class handle each event first, then switches on the Spine event's name against the translator's
 * constants and calls the matching protected raiser.
 */
using Common;
using UnityEngine;

public class GoblinSkeletonAnimation : BaseCharacterSkeletonAnimation 
{
	#region PUBLIC_EVENTS
    public event System.Action AnimEventOnSpecial1Start; 
    public event System.Action AnimEventOnSpecial2Start; 

    #endregion
	
	#region PROTECTED

    protected override void DoAnimationEvent(CharacterAnimationState eventState,
                                             CharacterDirection eventDirection,
                                             Spine.Event eventContext)
    {
        base.DoAnimationEvent (eventState, eventDirection, eventContext);

        var eventName = eventContext.Data.Name;
        switch (eventName)
        {
               case CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack1Start:
                OnAnimEventOnSpecial1Start();
                break;

                    case CharacterAnimationNameTranslator.AnimationEventOnSpecialAttack2Start:
                OnAnimEventOnSpecial2Start();
                break;
        }
    }

    #endregion

    #region PUBLIC_API

    /// <summary>
    /// The delegate is copied to a local before the null check, so a handler removed in between
    /// cannot leave a null to invoke.
    /// </summary>
    protected virtual void OnAnimEventOnSpecial1Start()
    {
        var handler = AnimEventOnSpecial1Start;
        if (handler != null)
            handler();
    }

    protected virtual void OnAnimEventOnSpecial2Start()
    {
        var handler = AnimEventOnSpecial2Start;
        if (handler != null)
            handler();
    }

    #endregion
}
