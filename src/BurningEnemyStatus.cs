/// <summary>
/// Damage over time from a burning item, with flames on the burning unit for the status's
/// length; a new burning stacks onto the running one.
/// </summary>
public class BurningEnemyStatus : DamageOnTimeStatus
{
    private const string StatusTag = "burning";

    private BurningUnitEffect effect;

    public BurningEnemyStatus(BaseUnitController target, BaseUnitController sender, BaseUnitController.DamageType damageType,
                              float tickDuration, float tickDamage, int ticksCount)
        : base(target, sender, damageType, tickDuration, tickDamage, ticksCount)
    {
        Tag = StatusTag;
    }

    public override void Start()
    {
        base.Start();
        if (Target && EffectsManager.Instance && EffectsManager.Instance.CommonEffects.BurningUnitStatus)
        {
            effect = EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.BurningUnitStatus, Target.Position,
                new BurningUnitEffect.EffectParams(Target, TickDuration * TicksCount)) as BurningUnitEffect;
        }
    }

    public override void Stop()
    {
        // Cut short (death, cleansing): the flames die down now instead of burning on.
        if (effect && TicksCount > 0)
        {
            effect.StopBurning();
        }
        effect = null;
        base.Stop();
    }
}
