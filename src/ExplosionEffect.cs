/*
 * Base for one-shot explosions that damage units after one delay and show a ground decal after
 * another. InitializeInternal stores the parameters and resets two countdowns. Update fires each
 * countdown once when it reaches zero, calling MakeExplosion and ShowGroundDecal. MakeExplosion
 * collects colliders in a sphere and keeps each living unit of the chosen side once. It then
 * applies physical damage that falls linearly from DamageMax at the center to DamageMin at the
 * edge of the radius. Subclasses hook in by overriding ApplyDamage, ShowGroundDecal or the target
 * gathering.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ExplosionEffect : OneShotEffect
{
    public OneShotEffect GroundDecalHitEffect;

    protected ExplostionEffectParameters ExplosionParametrs;

    private float damageTimer;
    private bool damageDelaed;

    public float DamageTime;

    private float decalTimer;
    private bool decalDelaed;

    public float GroundDecalTime;

    public override void AddToCache()
    {
        base.AddToCache();
        GroundDecalHitEffect.AddToCache();
    }

    protected override void Update()
    {
        base.Update();
        // Both timers keep counting down after they fire; only the flags stop a repeat.
        damageTimer -= Time.deltaTime;
        if (!damageDelaed && damageTimer <= 0)
        {
            damageDelaed = true;
            MakeExplosion();
        }

        decalTimer -= Time.deltaTime;
        if (!decalDelaed && decalTimer <= 0)
        {
            decalDelaed = true;
            ShowGroundDecal();
        }
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
         base.InitializeInternal(prms);
        ExplosionParametrs = (ExplostionEffectParameters)prms;

        // Reset on every initialization so that a reused instance explodes and shows its decal
        // again.
        damageDelaed = false;
        damageTimer = DamageTime;

        decalDelaed = false;
        decalTimer = GroundDecalTime;
    }

    protected virtual void MakeExplosion()
    {
        List<BaseUnitController> targets = GetCorrectTargets(GetRawTargetsOnExplosion());

        foreach (var target in targets)
        {
            ApplyDamage(target);
        }
    }

    protected virtual List<GameObject> GetRawTargetsOnExplosion()
    {
        var targets = new List<GameObject>();
        // A radius of zero or less yields no targets and therefore no damage.
        if (ExplosionParametrs.ExplosionRadius > 0)
        {
            var rawTargets = Physics.OverlapSphere(ExplosionParametrs.UseConstDamagePoint ? ExplosionParametrs.DamagePoint : transform.position,
                                                    ExplosionParametrs.ExplosionRadius);
            foreach (var rawTarget in rawTargets)
            {
                // A unit with several colliders on its object is listed once per collider;
                // GetCorrectTargets keeps it once.
                if (rawTarget.GetComponent<BaseUnitController>() != null)
                {
                    targets.Add(rawTarget.gameObject);
                }
            }
        }
        return targets;
    }

    protected List<BaseUnitController> GetCorrectTargets(List<GameObject> rawTargets)
    {
        var targets = new List<BaseUnitController>();
        foreach (var target in rawTargets)
        {
            BaseUnitController targetData;
            // Enemy controllers are looked for when BlastOnEnemies is set, and hero controllers
            // otherwise. A unit of the other side is skipped.
            if (ExplosionParametrs.BlastOnEnemies)
            {
                targetData = target.gameObject.GetComponent<BaseEnemyController>();
            }
            else
            {
                targetData = target.gameObject.GetComponent<BaseHeroController>();
            }

            // Units that are already dead when the explosion fires are dropped.
            if (targetData && !targetData.IsDead() && !targets.Contains(targetData))
            {
                targets.Add(targetData);
            }
        }
        return targets;
    }

    protected virtual float ApplyDamage(BaseUnitController target)
    {
        // Damage is physical, with the third flag false, and credited to Sender with the attack
        // type from the parameters. The result is whatever ReceiveDamage reports.
        return target.ReceiveDamage(BaseUnitController.DamageType.Physical, GetHitDamageValue(target.Position), false, ExplosionParametrs.Sender,
                                    ExplosionParametrs.AttackType);
    }

    protected float GetHitDamageValue(Vector3 targetPosition)
    {
        // Example: DamageMin 10, DamageMax 30, radius 4 and a target 1 unit away give a factor of
        // 0.75 and damage of 25.
        var resultHitDamage = Mathf.Lerp(ExplosionParametrs.DamageMin, ExplosionParametrs.DamageMax, GetCurrentAOEMultiplicator(targetPosition));
        return resultHitDamage;
    }

    protected float GetCurrentAOEMultiplicator(Vector3 targetPosition)
    {
        var resultPosition = ExplosionParametrs.UseConstDamagePoint ? ExplosionParametrs.DamagePoint : transform.position;
        // A unit's Position can lie beyond the radius even when one of its colliders overlapped. 1
        // minus the distance is then negative, and the clamp turns that into DamageMin.
        var distance = Vector3.Distance(resultPosition, targetPosition)/ExplosionParametrs.ExplosionRadius;
        return Mathf.Clamp01(1 - distance);
    }

    protected virtual void ShowGroundDecal()
    {
        EffectsManager.PlayEffect(GroundDecalHitEffect, 
            transform.position,
            new OneShotEffect.EffectParams(ExplosionParametrs.RightDirection));
    }

    /// <summary>
    /// Carries who dealt the blast, which side it hits, the radius, and the damage range used by
    /// the falloff.
    /// </summary>
    public class ExplostionEffectParameters : OneShotEffect.EffectParams
    {
        public readonly BaseUnitController Sender;
        public readonly bool BlastOnEnemies;
        public readonly float ExplosionRadius;
        public readonly float DamageMin;
        public readonly float DamageMax;
        public readonly bool UseConstDamagePoint;
        public readonly Vector3 DamagePoint;
        public readonly BaseUnitController.DamageAttackType AttackType;

        public ExplostionEffectParameters(BaseUnitController sender, bool blastOnEnemies, float explosionRadius,
                                          float damageMin, float damageMax, BaseUnitController.DamageAttackType attackType, bool rightDirection)
            : base(rightDirection)
        {
            Sender = sender;
            BlastOnEnemies = blastOnEnemies;
            ExplosionRadius = explosionRadius;
            DamageMin = damageMin;
            DamageMax = damageMax;
            AttackType = attackType;
            UseConstDamagePoint = false;
        }

        public ExplostionEffectParameters(BaseUnitController sender, bool blastOnEnemies, float explosionRadius,
                                          float damageMin, float damageMax, BaseUnitController.DamageAttackType attackType, bool rightDirection, Vector3 damagePoint)
            : base(rightDirection)
        {
            Sender = sender;
            BlastOnEnemies = blastOnEnemies;
            ExplosionRadius = explosionRadius;
            DamageMin = damageMin;
            DamageMax = damageMax;
            AttackType = attackType;
            UseConstDamagePoint = false;
            DamagePoint = damagePoint;
        }
    }
}
