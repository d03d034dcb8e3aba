// Stand-in for NGUI: UIInput (holds the typed text and whether it has the focus; no keyboard).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }

    public bool isSelected { get; set; }
}
