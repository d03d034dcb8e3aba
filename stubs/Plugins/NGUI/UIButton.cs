// Stand-in for NGUI: UIButtonColor and UIButton (the button's state from press events, and onClick raised when a click reaches an enabled button).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Pressed, Disabled }

    State mState = State.Normal;

    public State state
    {
        get { return mState; }
    }

    /// <summary>Sets the state the button shows; with nothing drawn, instant makes no difference.</summary>
    public virtual void SetState(State state, bool instant)
    {
        mState = state;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        SetState(isPressed ? State.Pressed : State.Normal, false);
    }
}

public class UIButton : UIButtonColor
{
    OwnedEventList mOnClick;

    /// <summary>Run when a click reaches the button while it is enabled.</summary>
    public List<EventDelegate> onClick
    {
        get { return OwnedEventList.Get(this, ref mOnClick); }
    }

    /// <summary>A disabled button shows the Disabled state and ignores clicks; other scripts on its object still get them.</summary>
    public bool isEnabled
    {
        get { return enabled; }
        set
        {
            enabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    protected virtual void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
