// Stand-in for NGUI: UITweener (a tween played once, forward or in reverse, on the unscaled clock by the player loop's Update; raises onFinished and switches itself off when done).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>Seconds from start to end.</summary>
    public float duration = 1f;

    OwnedEventList mOnFinished;
    /// <summary>How far the tween is, 0 at the start and 1 at the end.</summary>
    float mFactor;
    int mDirection = 1;

    /// <summary>Run each time the tween reaches its end.</summary>
    public List<EventDelegate> onFinished
    {
        get { return OwnedEventList.Get(this, ref mOnFinished); }
    }

    /// <summary>Advances on the unscaled clock, so the tween goes on while the game is paused.</summary>
    protected virtual void Update()
    {
        float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
        mFactor += step * mDirection;

        if (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            // Off first, so a finish handler may start it again.
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>
    /// Would apply the tween at the factor. The values a tween moves between are set on its prefab,
    /// which is not here, so there is nothing to apply: the tween only keeps its time.
    /// </summary>
    public void Sample(float factor, bool isFinished)
    {
    }

    /// <summary>Starts (or turns) the tween towards its end or its start.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Goes back to where the current direction starts: the start when playing forward, the end in reverse.</summary>
    public void ResetToBeginning()
    {
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }
}
