// Stand-in for NGUI: UIAtlas (holds its material and sprite list; a replacement atlas answers in its place).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public UIAtlas replacement;
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> sprites = new List<UISpriteData>();

    public Material spriteMaterial
    {
        get { return replacement != null ? replacement.spriteMaterial : material; }
        set { if (replacement != null) replacement.spriteMaterial = value; else material = value; }
    }

    public List<UISpriteData> spriteList
    {
        get { return replacement != null ? replacement.spriteList : sprites; }
        set { if (replacement != null) replacement.spriteList = value; else sprites = value; }
    }

    public Texture texture
    {
        get { var m = spriteMaterial; return m != null ? m.mainTexture : null; }
    }
}
