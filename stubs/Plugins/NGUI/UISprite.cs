// Stand-in for NGUI: UISprite (holds its atlas and sprite name; no drawing).
public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName = "";
}
