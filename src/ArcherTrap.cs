/*
 * Arms a trap that waits for a unit of the chosen side to enter its trigger. It then deals the
 * same flat physical damage to every such unit in a sphere and plays an explosion. If nothing
 * enters within Duration seconds, a timeout coroutine disarms the trap and plays a fail effect
 * instead. The isActivated flag and the stored coroutine let only the first of these two endings
 * run, and both end with onEffectDone. While armed, FixedUpdate wakes the rigidbody whenever it
 * sleeps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcherTrap : EffectPlayerBase
{
    public ParticleSystem RootSystem;

    public GRAudioClip Sound;

    private bool isActivated = false;

    private ArcherTrapParams parametrs;


    protected override void InitializeInternal(EffectParamsBase prms)
    {
        // The as-cast gives null for any other parameter type, and reading Duration then throws,
        // so callers must pass ArcherTrapParams.
        parametrs = prms as ArcherTrapParams;
        RootSystem.Play();
        // The coroutine is kept in a field so that a trigger hit can stop it before the timeout
        // fires.
        coroutine = WaitEnd(parametrs.Duration);
        StartCoroutine(coroutine);
        if (Sound != null)
        {
            playSoundEffect(Sound);
        }
        isActivated = true;
    }

    IEnumerator coroutine = null;

    protected void FixedUpdate()
    {
        if (!isActivated)
        {
            return;
        }
        if (GetComponent<Rigidbody>().IsSleeping())
        {
            GetComponent<Rigidbody>().WakeUp();
        }
    }

    private IEnumerator WaitEnd(float durationS)
    {
        yield return new WaitForSeconds(durationS);
        // Disarming first makes FixedUpdate and any later trigger contact return early.
        isActivated = false;
        EffectsManager.PlayEffect(parametrs.Sender.archerEffects.TrapFail.EffectName,
            transform.position,
            new OneShotEffect.EffectParams(true));
        onEffectDone();
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (!isActivated)
        {
            return;
        }
        BaseUnitController target;
        // The entering collider must carry an enemy controller when BlastOnEnemy is set, and a
        // hero controller otherwise. Any other collider leaves the trap armed.
        if (parametrs.BlastOnEnemy)
        {
            target = other.gameObject.GetComponent<BaseEnemyController>();
        }
        else
        {
            target = other.gameObject.GetComponent<BaseHeroController>();
        }

        if (target == null)
        {
            return;
        }

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        // Cleared before the damage is dealt, so a second trigger contact arriving afterwards
        // returns early instead of detonating again.
        isActivated = false;
        var targets = Physics.OverlapSphere(transform.position, parametrs.ExplosionRadius);
        var victims = GetCorrectTargets(targets, parametrs.BlastOnEnemy);
        // Every victim takes the full Damage with no distance falloff, credited to Sender as a
        // Special1Attack.
        victims.ForEach(x => x.ReceiveDamage(BaseUnitController.DamageType.Physical, parametrs.Damage, false, parametrs.Sender, BaseUnitController.DamageAttackType.Special1Attack));

        EffectsManager.PlayEffect(parametrs.Sender.archerEffects.TrapExplosion.EffectName,
            transform.position,
            new OneShotEffect.EffectParams(true));

        onEffectDone();
    }

    /// <summary>
    /// Colliders without the chosen controller are dropped. A unit with several colliders on its
    /// object is listed once.
    /// </summary>
    protected List<BaseUnitController> GetCorrectTargets(IEnumerable<Collider> rawTargets, bool isEnemyTarget)
    {
        var targets = new List<BaseUnitController>();
        foreach (var target in rawTargets)
        {
            BaseUnitController targetData;
            if (isEnemyTarget)
            {
                targetData = target.gameObject.GetComponent<BaseEnemyController>();
            }
            else
            {
                targetData = target.gameObject.GetComponent<BaseHeroController>();
            }

            if (targetData != null && !targets.Contains(targetData))
            {
                targets.Add(targetData);
            }
        }
        return targets;
    }

    /// <summary>
    /// Sender is typed as an archer because both endings read its archerEffects.
    /// </summary>
    public class ArcherTrapParams : EffectParamsBase
    {
        public readonly ArcherHeroController Sender;
        public readonly float Duration;
        public readonly float ExplosionRadius;
        public readonly float Damage;
        public readonly bool BlastOnEnemy;

        public ArcherTrapParams(ArcherHeroController sender, float duration, float explosionRadius, float damage, bool blastOnEnemy)
        {
            Duration = duration;
            ExplosionRadius = explosionRadius;
            Damage = damage;
            BlastOnEnemy = blastOnEnemy;
            Sender = sender;
        }
    }
}
