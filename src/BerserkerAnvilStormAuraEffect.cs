/// <summary>
/// One-shot aura effect with no behaviour beyond the base OneShotEffect.
/// </summary>
public class BerserkerAnvilStormAuraEffect : OneShotEffect
{

}
