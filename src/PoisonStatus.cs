/*
 * Extends the damage-over-time status with a looping poison effect tied to an OperationControl.
 * Start creates the control and plays the effect. Update moves the effect to the target's status
 * pivot before the base counts the tick. Stop skips the control and drops both references.
 */
using Common.Operations;

/// <summary>
/// Poison damage over time with the poison effect on the target; a new poison stacks onto the
/// running one.
/// </summary>
public class PoisonStatus : DamageOnTimeStatus
{
    private const string StatusTag = "poison";

    private OperationControl effectControl;
    private EffectPlayerBase effect;

    public PoisonStatus(BaseUnitController target, BaseUnitController sender, float tickDuration, float tickDamage, int ticksCount)
        : base(target, sender, BaseUnitController.DamageType.Poison, tickDuration, tickDamage, ticksCount)
    {
        Tag = StatusTag;
    }

    protected override string IconName
    {
        get { return "debuff_poison"; }
    }

    public override void Start()
    {
        base.Start();
        // The effect is optional. With no target, no manager or no configured prefab, the status
        // still deals its damage but shows nothing.
        if (Target && EffectsManager.Instance && EffectsManager.Instance.CommonEffects.PoisonStatus)
        {
            effectControl = OperationsManager.GetNew();
            effect = EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.PoisonStatus,
                Target.GetPivotForStatusEffect().position, new LoopEffect.LoopEffectParametrs(effectControl));
        }
    }

    public override bool Update(float deltaTime)
    {
        if (effect && Target)
        {
            effect.transform.position = Target.GetPivotForStatusEffect().position;
        }
        return base.Update(deltaTime);
    }

    public override void Stop()
    {
        if (effectControl != null)
        {
            // Skips the control handed to the loop effect. Clearing the field keeps a repeated
            // Stop from skipping it again.
            effectControl.Skip();
            effectControl = null;
        }
        effect = null;
        base.Stop();
    }
}
