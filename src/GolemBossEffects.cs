/// <summary>
/// An effects holder that adds the boss's recovery invulnerability effect to the cache on Awake,
/// after the base effects.
/// </summary>
public class GolemBossEffects : BaseEffectsHolder
{
    public InvulnerableStatusEffect RecoveryInvulnerableEffect;

    protected override void Awake()
    {
        base.Awake();
        RecoveryInvulnerableEffect.AddToCache();
    }
}
