using System;
using Common;
using UnityEngine;
using Spine;

/// <summary>
/// Game sceleton animation wrapper.
/// Should control and provides ability to use spine skeleton as game character
/// </summary>
[RequireComponent(typeof(SkeletonAnimation))]
public abstract class SkeletonAnimationWrapper<T> : MonoBehaviourExt 
{
	#region EVENTS

    /// <summary>
    /// Occurs when animation ended
    /// </summary>
	public event EventHandler<EventArgs<T>> AnimationEnd;
	/// <summary>
	/// Carries the state, the Spine track index and a UnityEngine.Event. It is raised only through
	/// OnUnifiedAnimationEvent.
	/// </summary>
	public event EventHandler<EventArgs<T, int, UnityEngine.Event>> UnifiedAnimationEvent;

    #endregion

    #region PUBLIC_FIELDS

    /// <summary>
    /// The skeleton animation.
    /// </summary>
    public SkeletonAnimation Skeleton;

    #endregion

    #region PRIVATE_FIELDS

    /// <summary>
    /// Is there oneshoot animation playing? If so, then the current animation shouldn't be changed
    /// until the end of oneShootAnimation
    /// </summary>
    private bool oneShotAnimationPlaying;

    /// <summary>
    /// The need change oneshoot state flag. Needs to change to oneShoot state
    /// </summary>
    private bool needChangeOneShotState;

    #endregion

    #region PROTECTED_PROPERTIES

    /// <summary>
    /// Gets or sets the state of the playing. Actually the playing state might be different from CurrentState
    /// in case of oneShoot animation when this animation ended
    /// </summary>
    /// <value>The state of the playing.</value>
    protected T PlayingState { get; set; }

    #endregion

    #region PUBLIC_PROPERTIES

    /// <summary>
    /// Gets the state of the current.
    /// </summary>
    /// <value>The state of the current.</value>
    public T CurrentState { get; private set; }

    /// <summary>
    /// The root speed modifier.
    /// </summary>
    private float speed = 1.0f;

    /// <summary>
    /// Gets or sets the speed.
    /// </summary>
    /// <value>The speed.</value>
    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is initialized.
    /// </summary>
    /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
    public bool Initialized { get; private set; }

    #endregion

    #region PROTECTED

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        // The component is required by the RequireComponent attribute, so it is normally present
        // on this object.
        Skeleton = GetComponent<SkeletonAnimation>();

        InitSkeleton();
    }

    /// <summary>
    /// Inits the skeleton.
    /// </summary>
    protected void InitSkeleton()
    {
        // The Spine state may not exist yet at Awake. In that case initialization is retried from
        // LateUpdate until it succeeds.
        if (Skeleton.state == null)
        {
            Initialized = false;
            return;
        }

        // subscribe for animation end
        Skeleton.state.End += AnimationStateEnd;
        Skeleton.state.Start += StateStarted;
        Skeleton.state.Event += DoAnimationEvent;
        Initialized = true;
        
        // The start state is set before the first refresh, so the first frame already has an
        // animation to apply.
        SetStartState();

        RefreshAnimationState();
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    protected virtual void LateUpdate()
    {
        // Until the skeleton state exists, each frame only retries initialization and does no
        // animation refresh.
        if (!Initialized)
        {
            InitSkeleton();
            return;
        }

        RefreshAnimationState();
    }

    /// <summary>
    /// Sets the start state.
    /// </summary>
    protected abstract void SetStartState();

    /// <summary>
    /// Changes skeleton animation to the one shoot state
    /// </summary>
    protected virtual void ChangeToOneShootState(T newState)
    {
        // The state is only recorded here. The clip is applied on the next RefreshAnimationState,
        // so several calls in one frame keep only the last state.
        CurrentState = newState;

        needChangeOneShotState = true;
    }

    /// <summary>
    /// Refreshs the state of the animation.
    /// </summary>
    protected void RefreshAnimationState()
    {
        // A pending one-shot takes priority. Continuous animation resumes only after the
        // one-shot's End callback clears oneShotAnimationPlaying.
        if (needChangeOneShotState)
        {
            ProcessingOneShotState();
        }
        else if (!oneShotAnimationPlaying)
        {
            ProcessingContinuesAnimation();
        }
    }

    /// <summary>
    /// Processings the one shot state.
    /// </summary>
    protected void ProcessingOneShotState()
    {
        ApplyOneShotAnimation(CurrentState);
        // The pending flag is cleared after applying, so StateStarted, which Spine raises during
        // SetAnimation, still sees it set and does not overwrite CurrentState.
        needChangeOneShotState = false;
        oneShotAnimationPlaying = true;
    }

    /// <summary>
    /// Changes animation in current sketele to the new one shoot animations
    /// </summary>
    protected virtual void ApplyOneShotAnimation(T state)
    {
        ApplyState(state, false);

        // The follow-up clip is queued right after the one-shot, so Spine moves on to it without
        // waiting for a frame.
        AddAnimationAfterOneshot(state);
        
        oneShotAnimationPlaying = true;
    }

    /// <summary>
    /// Changes the animation in current sketele.
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    protected void ApplyState(T state, bool loop)
    {
        ApplyState(GetAnimationName(state), loop);
    }

	protected void ApplyState(string stateName, bool loop)
	{
		// Always track 0. Each call replaces whatever is playing there.
		Skeleton.state.SetAnimation(0, stateName, loop);
	}


    /// <summary>
    /// Adds AnimationAfterOneshot.
    /// for example there is a lot of things to change in animation
    /// </summary>
    protected abstract void AddAnimationAfterOneshot(T state);

    /// <summary>
    /// Processings the animation.
    /// </summary>
    protected abstract void ProcessingContinuesAnimation();

    /// <summary>
    /// States the started.
    /// </summary>
    protected virtual void StateStarted(Spine.AnimationState state, int trackIndex)
    {
        // Spine reports the clip that actually started, which may differ from CurrentState while a
        // one-shot is pending.
        PlayingState = GetAnimationState(state);

        // Playback speed is chosen per state each time a clip starts, so a change to Speed takes
        // effect on the next clip start.
        Skeleton.timeScale = GetSpeedForState(PlayingState);

        if (!needChangeOneShotState)
        {
            CurrentState = PlayingState;
        }
    }

    /// <summary>
    /// Gets the speed for state.
    /// </summary>
    /// <returns>The speed for state.</returns>
    /// <param name="state">State.</param>
    protected virtual float GetSpeedForState(T state)
    {
        return Speed;
    }

    /// <summary>
    /// Called when animation ends
    /// </summary>
	private void AnimationStateEnd(Spine.AnimationState state, int trackIndex)
    {
        var endedAnimation = GetAnimationState(state);

        // Subclass hook, run before the one-shot flag is cleared and before AnimationEnd
        // subscribers are notified.
        AnimationStateEnd(state);

        // The end of any clip on the state, including looping ones, re-enables continuous
        // processing.
        oneShotAnimationPlaying = false;

        OnAnimationEnd(endedAnimation);
    }

    /// <summary>
    /// Animations the state end.
    /// </summary>
    /// <param name="state">State.</param>
    protected virtual void AnimationStateEnd(Spine.AnimationState state) { }

	/// <summary>
	/// Called when animation event occurred
	/// </summary>
    protected abstract void DoAnimationEvent(Spine.AnimationState state, int trackIndex,Spine.Event e);

    /// <summary>
    /// Called whern animation ends
    /// </summary>
    protected virtual void OnAnimationEnd(T state)
    {
        // Subscribers get the state of the clip that ended, read before the subclass hook runs.
        if (AnimationEnd != null)
        {
            AnimationEnd(this, new EventArgs<T>(state));
        }
    }

	protected virtual void OnUnifiedAnimationEvent(EventArgs<T,int,UnityEngine.Event> e)
	{
		if(UnifiedAnimationEvent != null)
		{
			UnifiedAnimationEvent(this,e);
		}
	}

    protected abstract T GetAnimationState(Spine.AnimationState state);

    protected abstract string GetAnimationName(T state);
    #endregion
}
