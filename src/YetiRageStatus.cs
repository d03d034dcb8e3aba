/*
 * Timed status that raises crit chance and attack speed through stat modifiers and shows a rage
 * effect that follows its owner. Start spawns the effect at the owner and Stop turns it off. A
 * second rage status is refused while one is active.
 */
using UnityEngine;

public class YetiRageStatus : CharacterStatusStatsModifier {
    const string RageStatusTag = "yetirage";

    YetiRageStatusEffect rageEffect;
    YetiRageStatusEffect rageEffectPrefab;

    public YetiRageStatus(float timeToLive, float critChanceBonus, float critRateBonus, YetiRageStatusEffect effectPrefab) 
        : base(timeToLive)
    {
        Tag = RageStatusTag;
        // Each bonus is passed with 1 subtracted, e.g. a configured 1.25 becomes 0.25; the
        // crit-rate bonus feeds AttackSpeed.
        modifiers.Add(StatsDB.StatId.CritChance, new StatsDB.StatModifier(critChanceBonus-1.0f, 1f));
        modifiers.Add(StatsDB.StatId.AttackSpeed, new StatsDB.StatModifier(critRateBonus-1.0f, 1.0f));

        this.rageEffectPrefab = effectPrefab;
    }

    public override void Start()
    {
        base.Start();
        this.rageEffect = (YetiRageStatusEffect)EffectsManager.PlayEffect(rageEffectPrefab, Owner.Position, 
            new YetiRageStatusEffect.EffectParams(Owner.transform));
    }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        // A matching tag means the owner already has rage: the new status is rejected, and the old
        // one keeps its remaining time.
        if (oldStatus.Tag == RageStatusTag)
        {
            removeOld = false;
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }

    public override void Stop()
    {
        if (this.rageEffect != null)
        {
            this.rageEffect.TurnOff();
            this.rageEffect = null;
        }
        base.Stop();
    }
}
