/*
 * Goblin arrow that also poisons. Its parameters add the tick duration, tick damage and tick
 * count. When the direct hit does damage, a PoisonStatus with these values is attached to the hero
 * before the normal arrow attachment.
 */
using UnityEngine;

public class GoblinPoisonArrowEffect : GoblinArrowEffect
{
    private PoisonArrowParametrs parametrs;
    public class PoisonArrowParametrs : GoblinArrowEffect.EffectParams
    {
        public readonly float TickDuration;
        public readonly float TickDamage;
        public readonly int TicksCount;

        public PoisonArrowParametrs(float damage, bool isCritical, Vector3 targetPosition, float speed,
                                    BaseUnitController sender, float tickDuration, float tickDamage, int ticksCount) :
            base(damage, isCritical, targetPosition, speed, sender)
        {
            TickDuration = tickDuration;
            TickDamage = tickDamage;
            TicksCount = ticksCount;
        }
    }

    protected override void InitializeInternal(EffectPlayerBase.EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // This is a hard cast, so plain EffectParams throw here after the base has already
        // initialized the flight.
        parametrs = (GoblinPoisonArrowEffect.PoisonArrowParametrs)prms;
    }
    /// <summary>
    /// Runs only when the direct hit dealt more than 0 damage. A matching poison already on the
    /// target is stacked rather than added.
    /// </summary>
    protected override void ApplyDamage(BaseUnitController target)
    {
        target.StatusesContainer.AttachStatus(
            new PoisonStatus(
                target, 
                parametrs.sender,
                parametrs.TickDuration,
                parametrs.TickDamage,
                parametrs.TicksCount));

        base.ApplyDamage(target);
    }
}
