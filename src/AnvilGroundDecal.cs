/// <summary>
/// One-shot ground decal effect that adds nothing to the base OneShotEffect.
/// </summary>
public class AnvilGroundDecal : OneShotEffect
{

}
