// Stand-in for NGUI: UIProgressBar, UISlider and UIScrollBar (hold a value in 0..1, raise onChange when it changes, move the thumb along the bar; no drawing).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    /// <summary>The bar whose onChange is running.</summary>
    public static UIProgressBar current;

    /// <summary>The widget that shows the filled part; the bar runs along its width, left to right.</summary>
    public UIWidget foregroundWidget;
    public Transform thumb;

    OwnedEventList mOnChange;
    float mValue = 1f;

    public List<EventDelegate> onChange
    {
        get { return OwnedEventList.Get(this, ref mOnChange); }
    }

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            UpdateThumb();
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

    void UpdateThumb()
    {
        if (thumb == null || foregroundWidget == null) return;
        thumb.position = foregroundWidget.transform.TransformPoint(new Vector3((mValue - 0.5f) * foregroundWidget.width, 0f, 0f));
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar { }
