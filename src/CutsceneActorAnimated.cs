/*
 * Drives a Spine skeleton as a cutscene actor. Attach disables the collider and subscribes to the
 * animation state's start, end and event callbacks; Dettach undoes both. PlayAnimationAndWait
 * routes the end callback through OnAnimationEnd to resume once its animation finishes. Only the
 * end callback forwards anything, because the start and event handlers are empty.
 */
using UnityEngine;
using System.Collections;
using System;

public class CutsceneActorAnimated : CutsceneActorBase
{
    public SkeletonAnimation Skeleton;

    public Action OnAnimationStart;
    public Action OnAnimationEnd;
    public Action OnAnimationEvent;
        
    public override void Attach()
    {
        // Falls back to the SkeletonAnimation on this object when none is assigned.
        if (!Skeleton)
        {
            Skeleton = GetComponent<SkeletonAnimation>();
        }

        EnableCollider(false);
        
        Skeleton.state.Start += AnimationStateStarted;
        Skeleton.state.End += AnimationStateEnd;
        Skeleton.state.Event += AnimationEvent;
    }

    public override void Dettach()
    {        
        Skeleton.state.Start -= AnimationStateStarted;
        Skeleton.state.End -= AnimationStateEnd;
        Skeleton.state.Event -= AnimationEvent;

        EnableCollider(true);
    }

    public void PlayAnimation(string animationName, bool loop)
    {
        Skeleton.state.SetAnimation(0, animationName, loop);
    }

    public IEnumerator PlayAnimationAndWait(string animationName)
    {
        bool isDone = false;
        // Replaces any earlier OnAnimationEnd handler, so only one wait can be pending at a time.
        OnAnimationEnd = () =>
        {
            isDone = true;
        };
        // Playing on track 0 replaces whatever ran there, such as a looped "idle".
        Skeleton.state.SetAnimation(0, animationName, false);
        while (!isDone)
        {
            // Polls once per frame until AnimationStateEnd has invoked the handler.
            yield return 0;
        }
        OnAnimationEnd = null;
    }
    
    void AnimationStateStarted(Spine.AnimationState state, int trackIndex)
    {
        
    }
    
    void AnimationStateEnd(Spine.AnimationState state, int trackIndex)
    {
        if (OnAnimationEnd != null)
        {
            OnAnimationEnd();
        }
    }

    void AnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
      
    }
}
