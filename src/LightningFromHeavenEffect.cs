/*
 * Strikes lightning as soon as it is initialized. Every unit without a hero controller within the
 * radius of the effect's position takes magic damage. Each unit that actually takes damage is also
 * slowed for the given time with the given speed and attack penalties. Facing is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningFromHeavenEffect : OneShotEffect
{
    public SlowdownStatusEffect SlowdownEffect;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // The strike happens during initialization, so the damage lands on the same frame the
        // effect is played.
        var param = (LightningFromHeavenParametrs)prms;
        ApplyDamage(param);
    }

    protected override void SetDirection(bool rightDirection) { }


    protected virtual bool ApplyDamage(LightningFromHeavenParametrs param)
    {
        List<BaseUnitController> targets = GetTargetsOnExplosion(param.Target.Position, param.Radius);

        foreach (var target in targets)
        {
            ApplyDamage(target,
                        param.Sender, param.Damage, param.SlowDownSpeedPenalty, param.SlowDownAttackPenalty, param.SlowDownTime);
        }
        return true;
    }

    protected void ApplyDamage(BaseUnitController enemy, BaseUnitController sender, float damage, float slowDownSpeedPenalty, float slowDownAttackPenalty, float slowDownTime)
    {
        // The slowdown is attached only when ReceiveDamage reports more than zero, so a unit that
        // takes no damage is not slowed.
        var dealed = enemy.ReceiveDamage(BaseUnitController.DamageType.Magic, damage, true, sender, BaseUnitController.DamageAttackType.Other);
        if (dealed > 0)
        {
            // Each damaged unit gets a new slowdown status built from its own transform and the
            // SlowdownEffect prefab.
            enemy.StatusesContainer.AttachStatus(new SlowdownStatus(enemy.transform, SlowdownEffect, slowDownTime, slowDownSpeedPenalty, slowDownAttackPenalty));
        }
    }

    protected virtual List<BaseUnitController> GetTargetsOnExplosion(Vector3 position, float radius)
    {
        var targets = new List<BaseUnitController>();
        // A radius of zero or less strikes nothing.
        if (radius > 0)
        {
            var rawTargets = Physics.OverlapSphere(transform.position, radius);
            foreach (var rawTarget in rawTargets)
            {
                // Any collider carrying a hero controller is skipped, whoever sent the strike. A
                // unit with several colliders is listed, and hit, only once.
                if (rawTarget.GetComponent<BaseHeroController>())
                {
                    continue;
                }
                var unit = rawTarget.GetComponent<BaseUnitController>();
                if (unit != null && !targets.Contains(unit))
                {
                    targets.Add(unit);
                }
            }
        }
        return targets;
    }

    /// <summary>
    /// Holds the damage, the sending and targeted units, the strike radius, and the slowdown time
    /// and penalties.
    /// </summary>
    public class LightningFromHeavenParametrs : OneShotEffect.EffectParams
    {
        public readonly float Damage;
        public readonly BaseUnitController Target;
        public readonly BaseUnitController Sender;
        public readonly float Radius;
        public readonly float SlowDownTime;
        public readonly float SlowDownSpeedPenalty;
        public readonly float SlowDownAttackPenalty;

        public LightningFromHeavenParametrs(bool rightDirection_, float damage, 
            BaseUnitController sender, BaseUnitController target, float radius, 
            float slowDownTime,
            float slowDownSpeedPenalty,
            float slowDownAttackPenalty)
            : base(rightDirection_)
        {
            Damage = damage;
            Target = target;
            Radius = radius;
            SlowDownTime = slowDownTime;
            SlowDownSpeedPenalty = slowDownSpeedPenalty;
            SlowDownAttackPenalty = slowDownAttackPenalty;
            Sender = sender;
        }
    }
}
