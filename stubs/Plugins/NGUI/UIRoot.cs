// Stand-in for NGUI: UIRoot (the UI's virtual height and its ratio to the screen's).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>The height of the UI in virtual pixels.</summary>
    public int activeHeight = 720;

    /// <summary>Virtual pixels per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
    }
}
