/*
 * Base for statuses that deal damage in fixed ticks. A status lives for tickDuration × ticksCount,
 * each Update spends the frame time on a tick timer, and every elapsed interval deals TickDamage
 * times the stack count to the target. A second status with the same Tag is not attached
 * separately. It is folded into the existing one, which gains a stack and restarts its full tick
 * count and lifetime.
 */
using UnityEngine;
using System.Collections;

public abstract class DamageOnTimeStatus : CharacterStatusBase
{
    protected BaseUnitController Target, Sender;
    protected int StackCount;
    protected int TicksCount;

    protected float TickDamage;
    protected float TickDuration;
    protected BaseUnitController.DamageType DamageType;

    private int FullTicksCount;
    private float TimeToNextTick;

    protected DamageOnTimeStatus(
        BaseUnitController target,
        BaseUnitController sender,
        BaseUnitController.DamageType damageType,
        float tickDuration,
        float tickDamage,
        int ticksCount) : base(tickDuration * ticksCount)
    {
        Target = target;
        Sender = sender;
        Groups |= UnitStatusGroup.DamageOnTime;

        DamageType = damageType;
        TickDuration = tickDuration;
        TickDamage = tickDamage;
        FullTicksCount =
            TicksCount = ticksCount;
    }

    /// <summary>
    /// Damage still to come, scaled by the base strength. For example, with 3 ticks left, 2 damage
    /// per tick and 2 stacks, the result is base × 12.
    /// </summary>
    public override float Strenght
    {
        get
        {
            return base.Strenght * TickDamage * TicksCount * StackCount;
        }
    }

    /// <summary>
    /// StackCount stays 0 until Start, so ticks deal no damage before the status is started.
    /// </summary>
    public override void Start()
    {
        TimeToNextTick = TickDuration;
        StackCount = 1;
        TicksCount = FullTicksCount;
        base.Start();
    }

    protected virtual void ApplyDamageTick()
    {
        Target.ReceiveDamage(
               DamageType,
               TickDamage * StackCount,
               false, Sender, BaseUnitController.DamageAttackType.DotDamage);
    }

    /// <summary>
    /// The loop can apply several ticks in one frame. For example, with TickDuration 0.5, 0.5 left
    /// on the timer and deltaTime 1.2, two ticks fire and 0.3 remains until the next one. The
    /// method returns true once every tick has been applied.
    /// </summary>
    public override bool Update(float deltaTime)
    {
        var time = deltaTime;

        while (TicksCount > 0 && time > float.Epsilon)
        {
            var step = Mathf.Min(TimeToNextTick, time);

            TimeToNextTick -= step;
            time -= step;

            if (TimeToNextTick < float.Epsilon)
            {
                ApplyDamageTick();
                TimeToNextTick = TickDuration;
                TicksCount--;
            }
        }

        base.Update(deltaTime);
        return TicksCount <= 0;
    }

    /// <summary>
    /// When an older status has the same Tag, the new one is refused and its arrival only adds a
    /// stack to the old one, which is kept. Statuses with other tags coexist.
    /// </summary>
    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (!base.CanBeAppliedWith(oldStatus, out removeOld))
        {
            return false;
        }
        else if (oldStatus.Tag == Tag && oldStatus is DamageOnTimeStatus)
        {
            ((DamageOnTimeStatus)oldStatus).Stack(this);

            removeOld = false;
            return false;
        }
        else
        {
            removeOld = false;
            return true;
        }
    }

    /// <summary>
    /// Does not reset the time to the next tick, so the first tick after stacking keeps the old
    /// timing.
    /// </summary>
    public virtual void Stack(DamageOnTimeStatus newStatus)
    {
        StackCount++;
        TicksCount = FullTicksCount;
        TimeToLive = TickDuration * FullTicksCount;
    }
}
