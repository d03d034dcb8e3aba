/*
 * Label that copies any text it is given to a child label named LabelShadow, which it finds once
 * in Awake.
 */
using UnityEngine;

public class UILabelWithShadow : UILabel
{
    private UILabel LabelShadow;

    protected override void Awake()
    {
        base.Awake();

        Transform tr = transform.FindChild("LabelShadow");

        LabelShadow = tr ? tr.GetComponent<UILabel>() : null;
    }

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            // Before Awake, or when that child is absent, only this label changes.
            if (LabelShadow)
            {
                LabelShadow.text = value;
            }
            base.text = value;
        }
    }
}
