// Stand-in for NGUI: UITexture (holds its texture and material; no drawing, so no draw call).
using UnityEngine;

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Material material;

    /// <summary>The draw call that renders the widget; null, as nothing is drawn here.</summary>
    public UIDrawCall drawCall { get { return null; } }
}
