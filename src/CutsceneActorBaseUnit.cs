/*
 * Adapts a unit controller to cutscene use. Attach hooks the body animator's finished event and
 * turns off the unit's collider if it was on, remembering that; Dettach unhooks and restores it.
 * IsPlayingCustomAnimation is raised by PlayCustomAnimation and cleared by the finished event, so
 * cutscenes can poll for the end.
 */
using UnityEngine;

abstract public class CutsceneActorBaseUnit : CutsceneActorBase
{ 
    /// <summary>
    /// Recorded in Attach; Dettach re-enables the collider only if it was enabled then.
    /// </summary>
    private bool prevCollisionEnabled;

    public BaseUnitController Unit
    {
        get;
        protected set;
    }

    public bool IsPlayingCustomAnimation
    {
        get;
        private set;
    }

    void OnCustomAnimationFinished()
    {
        IsPlayingCustomAnimation = false;    
    }

    public void PlayCustomAnimation(string animationName, bool usePhase)
    {
        IsPlayingCustomAnimation = true;
        Unit.BodyAnimator.PlayCustomAnimation(animationName, usePhase);
    }

    public override void Attach()
    {
        // Subclasses set Unit in Awake, and it must be non-null before Attach.
        Unit.BodyAnimator.CustomAnimationFinished += OnCustomAnimationFinished;
        prevCollisionEnabled = Unit.IsCollisionEnabled();
        if (prevCollisionEnabled)
        {
            Unit.SetColliderEnabled(false);
        }
    }

    public override void Dettach()
    {
        Unit.BodyAnimator.CustomAnimationFinished -= OnCustomAnimationFinished;
        if (prevCollisionEnabled)
        {
            Unit.SetColliderEnabled(prevCollisionEnabled);
        }
    }
}
