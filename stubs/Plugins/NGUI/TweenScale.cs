// Stand-in for NGUI: TweenScale (a tween of the local scale; the scales it moves between belong to its prefab, so it changes none).
public class TweenScale : UITweener
{
}
