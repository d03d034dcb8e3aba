/// <summary>
/// Holds the sludge bullet and death explosion effects, calling AddToCache on both during Awake.
/// </summary>
public class SludgeEffects : BaseEffectsHolder {

    public SludgeBulletEffect Bullet;
    public SludgeExplostionDeath DeathExplosion;

    protected override void Awake() {
        base.Awake();

        Bullet.AddToCache();
        DeathExplosion.AddToCache();
    }

}
