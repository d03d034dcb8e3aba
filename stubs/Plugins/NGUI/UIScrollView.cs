// Stand-in for NGUI: UIScrollView and UIDragScrollView (the scroll view's scroll bar, reset to the start; no dragging, no clipping).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar horizontalScrollBar;

    /// <summary>Scrolls back to the start.</summary>
    public void ResetPosition()
    {
        if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    /// <summary>The scroll view that a drag on this object scrolls.</summary>
    public UIScrollView scrollView;
}
