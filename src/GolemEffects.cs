/// <summary>
/// Declares the two loop effects for the defence aura and a holder that adds them, together with
/// the electric death effect, to the cache on Awake.
/// </summary>
public class GolemDefenceAuraOwnerEffect : LoopEffect
{
}

public class GolemDefenceAuraTargetEffect : LoopEffect
{
}

public class GolemEffects : BaseEffectsHolder
{
    public GolemDefenceAuraOwnerEffect DefenceAuraOwner;
    public GolemDefenceAuraTargetEffect DefenceAuraTarget;
    public GolemElectricDeathEffect ElectricDeath;

    protected override void Awake()
    {
        base.Awake();
        DefenceAuraOwner.AddToCache();
        DefenceAuraTarget.AddToCache();
        ElectricDeath.AddToCache();
    }
}
