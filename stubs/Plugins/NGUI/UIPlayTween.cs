// Stand-in for NGUI: UIPlayTween (plays the tweens of its object from their start, and raises onFinished once they have all ended).
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    OwnedEventList mOnFinished;
    UITweener[] mPlaying;

    public List<EventDelegate> onFinished
    {
        get { return OwnedEventList.Get(this, ref mOnFinished); }
    }

    public void Play(bool forward)
    {
        mPlaying = GetComponents<UITweener>();
        foreach (var tween in mPlaying)
        {
            tween.Play(forward);
            tween.ResetToBeginning();
        }
    }

    protected virtual void Update()
    {
        if (mPlaying == null) return;
        foreach (var tween in mPlaying)
            if (tween != null && tween.enabled) return;
        mPlaying = null;
        EventDelegate.Execute(onFinished);
    }
}
