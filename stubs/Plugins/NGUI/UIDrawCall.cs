// Stand-in for NGUI: UIDrawCall (the material a batch of widgets would be drawn with).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public Material dynamicMaterial;
}
