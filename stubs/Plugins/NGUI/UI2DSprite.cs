// Stand-in for NGUI: UI2DSprite (holds its sprite; no drawing).
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
}
