/*
 * A volley runs as one firing coroutine plus one coroutine per shell, and each shell owns an
 * OperationControl kept in flyingShells. Shoot stops firing early when the operation is skipped or
 * the target is dead. It then waits until every started shell has removed its control, and only
 * after that ends the operation and frees the effect. Each Shell plays a mark, waits, takes the
 * mark's last position as the landing point, skips the mark and spawns an explosion carrying the
 * damage and poison values.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Operations;
using UnityEngine;

/// <summary>
/// Azmadea's poison volley: ShellCount shells, one every ShootDelay seconds. Each shell marks the
/// spot where the target stands, lands there AimingTime seconds later and blasts every hero within
/// ExplosionRadius with damage and poison. Skipping the operation stops the shells not yet fired;
/// the operation ends when the last shell has landed.
/// </summary>
public class PoisonVolleyEffect : EffectPlayerBase
{
    public class PoisonVolleyEffectParametrs : EffectParamsBase
    {
        public readonly IExecutorOperationControl Control;
        public readonly AzmadeaController Sender;
        public readonly BaseHeroController Target;
        public readonly int ShellCount;
        public readonly float ShootDelay;
        public readonly float AimingTime;
        public readonly float ExplosionRadius;
        public readonly float Damage;
        public readonly float TickDuration;
        public readonly float TickDamage;
        public readonly int TicksCount;
        public readonly bool RightDirection;

        public PoisonVolleyEffectParametrs(IExecutorOperationControl control, AzmadeaController sender, BaseHeroController target,
                                           int shellCount, float shootDelay, float aimingTime, float explosionRadius, float damage,
                                           float tickDuration, float tickDamage, int ticksCount, bool rightDirection)
        {
            Control = control;
            Sender = sender;
            Target = target;
            ShellCount = shellCount;
            ShootDelay = shootDelay;
            AimingTime = aimingTime;
            ExplosionRadius = explosionRadius;
            Damage = damage;
            TickDuration = tickDuration;
            TickDamage = tickDamage;
            TicksCount = ticksCount;
            RightDirection = rightDirection;
        }
    }

    public AzmadeaAimingMarkEffectSearch AimingMark;
    public PoisonVolleyExplosionEffect ShellExplosion;

    private PoisonVolleyEffectParametrs parametrs;
    private readonly List<OperationControl> flyingShells = new List<OperationControl>();

    /// <summary>
    /// The mark and explosion prefabs are cached along with the volley, since each shell plays
    /// both.
    /// </summary>
    public override void AddToCache()
    {
        base.AddToCache();
        AimingMark.AddToCache();
        ShellExplosion.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        // The cast throws if any other params type is passed. Clearing flyingShells keeps a reused
        // instance from waiting on shells of an earlier volley.
        parametrs = (PoisonVolleyEffectParametrs)prms;
        flyingShells.Clear();
        StartCoroutine(Shoot());
    }

    private IEnumerator Shoot()
    {
        for (var i = 0; i < parametrs.ShellCount; i++)
        {
            // Checked before every shell. For example, with ShellCount 5 and a skip during the
            // second delay, two shells are in flight when the loop breaks, and those two still
            // land and explode.
            if (parametrs.Control != null && parametrs.Control.Skipped)
                break;
            if (!parametrs.Target || parametrs.Target.IsDead())
                break;

            var shell = OperationsManager.GetNew();
            flyingShells.Add(shell);
            StartCoroutine(Shell(shell));
            // The delay also follows the last shell, so firing ends ShootDelay after it.
            yield return new WaitForSeconds(parametrs.ShootDelay);
        }

        // Polled once a frame. Each Shell coroutine removes its own control after its explosion is
        // played, so this only ends once all started shells have landed.
        while (flyingShells.Count > 0)
            yield return null;

        if (parametrs.Control != null)
            parametrs.Control.OnOperationEnd();
        onEffectDone();
    }

    private IEnumerator Shell(OperationControl markControl)
    {
        // A mark with no aim speed stays where the target stood when the shell was fired.
        var mark = EffectsManager.PlayEffect(AimingMark, parametrs.Target.Position,
            new AzmadeaAimingMarkEffectSearch.AzmadeaAimingMarkEffectParametrs(markControl, parametrs.Sender, parametrs.Target, 0f));
        // Fallback for when PlayEffect returns no mark, so the shell still has a landing point.
        var landing = mark ? mark.transform.position : parametrs.Target.Position;

        yield return new WaitForSeconds(parametrs.AimingTime);

        // The position is re-read after the wait. If the mark is gone, the position taken at
        // firing is kept.
        if (mark)
            landing = mark.transform.position;
        // The mark's control is skipped once aiming is over, before the blast plays.
        markControl.Skip();

        EffectsManager.PlayEffect(ShellExplosion, landing,
            new PoisonVolleyExplosionEffect.PoisonVolleyExplosionParametrs(parametrs.Sender, parametrs.ExplosionRadius, parametrs.Damage,
                parametrs.RightDirection, parametrs.TickDuration, parametrs.TickDamage, parametrs.TicksCount));
        flyingShells.Remove(markControl);
    }
}
