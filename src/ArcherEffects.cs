/// <summary>
/// The archer's effect prefabs, registered with the cache when the holder wakes.
/// </summary>
public class ArcherEffects : BaseEffectsHolder
{
    /// <summary>
    /// Prefab references set on the holder. Each is registered in Awake, so a new effect field also
    /// needs its own AddToCache line there.
    /// </summary>
    public ArcherArrowEffect Arrow;
    public ArcherElectricArrowEffect ElectricArrow;
    public OneShotEffect ElectricArrowStart;
    public ArcherHeavyShotBullet HeavyShot;
    public ArcherHeavyShotCharge HeavyShotCharge;
    public ArcherHeavyShotExplosionEffect HeavyShotExplosion;
    public ArcherTrap Trap;
    public ArcherTrapFail TrapFail;
    public ArcherTrapExplosion TrapExplosion;
    public ArcherBlinkStartEffect BlinkStart;
    public ArcherBlinkEndEffect BlinkEnd;

    protected override void Awake()
    {
        // The base holder's wake-up runs before any of these prefabs is registered.
        base.Awake();
        // No field is null-checked, so every one must be assigned before the holder wakes.
        Arrow.AddToCache();
        ElectricArrow.AddToCache();
        ElectricArrowStart.AddToCache();
        HeavyShot.AddToCache();
        HeavyShotCharge.AddToCache();
        HeavyShotExplosion.AddToCache();
        Trap.AddToCache();
        TrapFail.AddToCache();
        TrapExplosion.AddToCache();
        BlinkStart.AddToCache();
        BlinkEnd.AddToCache();
    }
}
