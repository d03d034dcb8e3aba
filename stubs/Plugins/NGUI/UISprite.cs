// Stand-in for NGUI: UISprite (holds its atlas; no drawing).
public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
}
