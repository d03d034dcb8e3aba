/*
 * Holds the yeti's three status effect prefabs and adds each of them to the effect cache once base
 * Awake has run.
 */
using Gameplay.Scripts.EffectManager;

public class YetiEffects : BaseEffectsHolder
{
    public ArmorDecreaseStatusEffect ArmorDecreaseEffect;
    public YetiRageStatusEffect RageStatus;
    public TotalRushEffect TotalRushStatus;

	protected override void Awake()
	{
		base.Awake();
		this.ArmorDecreaseEffect.AddToCache();
		this.RageStatus.AddToCache();
	    this.TotalRushStatus.AddToCache();

    }
}
