/*
 * Holds the goblin's effect prefabs: the plain, poison and powershot arrows, the powershot muzzle
 * flash, blink departure and arrival, the illusion effects and the poisoned rage loop. Awake runs
 * the base setup first and then adds each prefab it names to the effect cache.
 */
using UnityEngine;

public class GoblinEffects : BaseEffectsHolder
{
    public GoblinArrowEffect Arrow;
    public GoblinPoisonArrowEffect PoisonArrow;
    public GoblinPowershotArrowEffect PowershotArrow;
    public ShotMuzzleflash PowershotStart;

    public TeleportFromEffect TeleportFrom;
    public TeleportToEffect TeleportTo;
    public GoblinIllusionSpawnEffect IllusionDeath;
    public GoblinIllusionSpawnEffect IllusionSpawn;
    public GoblinPoisonedRageStatusEffect PoisonedRage;




    protected override void Awake()
    {
        base.Awake();
        Arrow.AddToCache();
        PoisonArrow.AddToCache();
        PowershotArrow.AddToCache();
        PowershotStart.AddToCache();
        TeleportFrom.AddToCache();
        TeleportTo.AddToCache();
        IllusionSpawn.AddToCache();
        PoisonedRage.AddToCache();
    }
}
