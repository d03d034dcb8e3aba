// Stand-in for NGUI: UIToggle (holds its state and raises onChange when it changes; a click flips it, or in a group turns it on and the group's others off).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    /// <summary>Toggles with the same non-zero group are exclusive: at most one is on.</summary>
    public int group;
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
        if (group != 0 && mIsActive) return;
        value = !mIsActive;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        if (state && group != 0)
            foreach (var other in FindObjectsOfType<UIToggle>())
                if (other != this && other.group == group && other.mIsActive) other.value = false;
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
