// Stand-in for NGUI: UITweener (a tween advanced by the player loop's Update; raises onFinished and switches itself off when done).
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    /// <summary>Seconds from start to end.</summary>
    public float duration = 1f;
    /// <summary>Run on the unscaled clock, so the tween goes on while the game is paused.</summary>
    public bool ignoreTimeScale = true;

    OwnedEventList mOnFinished;
    /// <summary>How far the tween is, 0 at the start and 1 at the end.</summary>
    float mFactor;
    int mDirection = 1;

    /// <summary>Run each time a Once tween reaches its end.</summary>
    public List<EventDelegate> onFinished
    {
        get { return OwnedEventList.Get(this, ref mOnFinished); }
    }

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float step = duration > 0f ? delta / duration : 1f;
        mFactor += step * mDirection;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1; }
            mFactor = Mathf.Clamp01(mFactor);
        }

        if (style == Style.Once && (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f))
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

    /// <summary>Applies the tween at the factor, clamped to 0..1.</summary>
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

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
