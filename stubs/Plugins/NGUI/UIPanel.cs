// Stand-in for NGUI: UIPanel (holds its depth and clip region; no drawing).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
    /// <summary>The clip rectangle as centre x, centre y, width, height.</summary>
    public Vector4 baseClipRegion;
}
