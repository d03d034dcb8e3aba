// Stand-in for NGUI: UILabel (holds its text; no drawing).
public class UILabel : UIWidget
{
    string textValue = "";

    public virtual string text
    {
        get { return textValue; }
        set { textValue = value ?? ""; }
    }
}
