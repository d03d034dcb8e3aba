/*
 * A goblin-arrow projectile for the horsefly's sting. On hit it attaches a DrainLifeStatus to the
 * target with the tick settings in its parameters. If the target has a bone near the impact point,
 * it also plays a sting effect pinned to that bone and registers it as an attached arrow. The
 * projectile finishes at once if its sender is destroyed or dead.
 */
using UnityEngine;

public class HorseFlyStingEffect : GoblinArrowEffect
{
    /// <summary>
    /// Adds the drain-life tick length, per-tick damage and tick count to the base arrow
    /// parameters.
    /// </summary>
    public class HorseFlyStingParametrs : GoblinArrowEffect.EffectParams
    {
        public readonly float TickDuration;
        public readonly float TickDamage;
        public readonly int TicksCount;

        public HorseFlyStingParametrs(float damage, bool isCritical, Vector3 targetPosition, float speed, BaseUnitController sender, float tickDuration, float tickDamage, int ticksCount)
            : base(damage, isCritical, targetPosition, speed, sender)
        {
            TickDuration = tickDuration;
            TickDamage = tickDamage;
            TicksCount = ticksCount;
        }
    }

    private HorseFlyStingParametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // The cast requires HorseFlyStingParametrs. Update and ApplyDamage both read the sender
        // and tick settings from this field.
        parametrs = (HorseFlyStingParametrs)prms;
    }

    protected override void Update()
    {
        // Ends the flight before the base update, so a dead horsefly's sting never lands and never
        // drains life.
        if (!parametrs.sender || parametrs.sender.IsDead())
        {
            onEffectDone();
            return;
        }
        base.Update();
    }

    protected override void ApplyDamage(BaseUnitController target)
    {
        // The status is attached whether or not an arrow bone is found.
        target.StatusesContainer.AttachStatus(new DrainLifeStatus(target, parametrs.sender, BaseUnitController.DamageType.Poison, parametrs.TickDuration, parametrs.TickDamage, parametrs.TicksCount));

        var bone = target.GetBoneToAttachArrow(transform.position);
        if (bone)
        {
            Common.Operations.OperationControl controller = Common.Operations.OperationsManager.GetNew();
            // The visible sting lasts as long as the drain. For example, a TickDuration of 0.5 and
            // a TicksCount of 6 keep it for 3 seconds.
            EffectsManager.PlayEffect(AttachedArrow, bone.transform.position, new StingInHeroEffect.StingInHeroEffectParams(bone, transform.rotation, flyingDirectionSign, controller, parametrs.sender, parametrs.TicksCount * parametrs.TickDuration));

            target.AttachArrow(controller, ArrowAttacher.ArrowGroup.Usual);
        }
    }
}
