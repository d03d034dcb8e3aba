using UnityEngine;

/// <summary>
/// Stats modifier that shows a looping effect on its target while it lasts. Of two statuses with
/// the same tag the stronger stays: an equal or stronger new one replaces the old, a weaker one is
/// refused.
/// </summary>
public class CharacterStatusStatsModifierWithEffect : CharacterStatusStatsModifier
{
    private readonly Transform target;
    private readonly LoopEffect effectPrefab;
    private readonly LoopEffect.LoopEffectParametrs effectParametrs;
    private readonly float strenght;

    private Common.Operations.OperationControl effectControl;
    private EffectPlayerBase effect;

    public CharacterStatusStatsModifierWithEffect(Transform target, StatsDB.StatId stat, float timeToLive, float add, float mul,
                                                  LoopEffect effectPrefab, LoopEffect.LoopEffectParametrs effectParametrs,
                                                  string statusTag, float strenght)
        : base(timeToLive, stat, add, mul)
    {
        this.target = target;
        this.effectPrefab = effectPrefab;
        this.effectParametrs = effectParametrs;
        this.strenght = strenght;
        Tag = statusTag;
    }

    public override float Strenght
    {
        get { return base.Strenght * strenght; }
    }

    public override void Start()
    {
        base.Start();
        if (effectPrefab && target)
        {
            effectControl = Common.Operations.OperationsManager.GetNew();
            var parametrs = effectParametrs ?? new LoopEffect.LoopEffectParametrs();
            parametrs.Control = effectControl;
            effect = EffectsManager.PlayEffect(effectPrefab, target.position, parametrs);
        }
    }

    public override bool Update(float deltaTime)
    {
        if (base.Update(deltaTime))
            return true;

        // The effect follows its target until the status ends.
        if (effect && target && effectControl != null && !effectControl.Finished)
        {
            effect.transform.position = target.position;
        }
        return false;
    }

    public override void Stop()
    {
        if (effectControl != null)
        {
            effectControl.Skip();
            effectControl = null;
        }
        effect = null;
        base.Stop();
    }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (Tag != null && oldStatus.Tag == Tag)
        {
            removeOld = Strenght >= oldStatus.Strenght;
            return removeOld;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }
}
