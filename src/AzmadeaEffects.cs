/// <summary>
/// Azmadea's effect prefabs, registered with the cache when the holder wakes.
/// </summary>
public class AzmadeaEffects : BaseEffectsHolder
{
    /// <summary>
    /// Each prefab field must be assigned in the holder, since Awake registers every one without a
    /// null check.
    /// </summary>
    public OneShotEffect Jump;
    public OneShotEffect HealSludge;
    public OneShotEffect DeathFall;
    public AzmadeaDeathSmokeEffect DeathSmoke;
    public AzmadeaAimingMarkEffectSearch AimingMarkSearch;
    public AzmadeaLandingExplosionEffect LandingExplosion;
    public PoisonVolleyEffect PoisonVolley;

    protected override void Awake()
    {
        // The base holder's wake-up runs before these seven prefabs are registered.
        base.Awake();
        Jump.AddToCache();
        HealSludge.AddToCache();
        DeathFall.AddToCache();
        DeathSmoke.AddToCache();
        AimingMarkSearch.AddToCache();
        LandingExplosion.AddToCache();
        PoisonVolley.AddToCache();
    }
}
