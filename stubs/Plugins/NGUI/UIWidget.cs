// Stand-in for NGUI: UIWidget (holds colour, alpha, depth, size and draw region; its rectangle is centred on its transform; no drawing).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
    /// <summary>The part of the widget drawn, as x min, y min, x max, y max in 0..1.</summary>
    public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);

    public float alpha
    {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }

    protected virtual void Awake() { }

    /// <summary>The widget's rectangle in its own local space.</summary>
    public Bounds CalculateBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
    }

    /// <summary>Whether the screen point falls inside the widget's rectangle as the camera shows it.</summary>
    internal bool ContainsScreenPoint(Camera cam, Vector3 screenPoint)
    {
        Vector3 a = cam.WorldToScreenPoint(transform.TransformPoint(new Vector3(-width * 0.5f, -height * 0.5f, 0f)));
        Vector3 b = cam.WorldToScreenPoint(transform.TransformPoint(new Vector3(width * 0.5f, height * 0.5f, 0f)));
        return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x)
            && screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally }

    public Flip flip = Flip.Nothing;
    public bool invert;
    float fill = 1f;

    /// <summary>The filled share of the sprite, 0..1.</summary>
    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }
}
