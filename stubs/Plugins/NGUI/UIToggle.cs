// Stand-in for NGUI: UIToggle (holds its state and raises onChange when it changes; a click flips it).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    /// <summary>The state taken at Start, unless the value was set before.</summary>
    public bool startsActive;

    OwnedEventList mOnChange;
    bool mIsActive;
    bool mValueSet;

    public List<EventDelegate> onChange
    {
        get { return OwnedEventList.Get(this, ref mOnChange); }
    }

    public bool value
    {
        get { return mIsActive; }
        set
        {
            mValueSet = true;
            Set(value);
        }
    }

    protected virtual void Start()
    {
        if (!mValueSet) value = startsActive;
    }

    protected virtual void OnClick()
    {
        if (!enabled) return;
        value = !mIsActive;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        var previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }
}
