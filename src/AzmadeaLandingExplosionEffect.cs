/*
 * Before the base explosion applies damage to a target, the stun time is worked out from that
 * target's position. The stun status is then attached only to a target that took damage and is
 * still alive.
 */
using UnityEngine;

/// <summary>
/// Blast where Azmadea lands: besides the damage it stuns every hero it hurts, longer the closer
/// to the centre (from StunTimeMax at the centre to StunTimeMin at the edge).
/// </summary>
public class AzmadeaLandingExplosionEffect : ExplosionEffect
{
    public class AzmadeaLandingExplosionEffectParametrs : ExplostionEffectParameters
    {
        public readonly float StunTimeMin;
        public readonly float StunTimeMax;

        public AzmadeaLandingExplosionEffectParametrs(BaseUnitController sender, bool blastOnEnemies, float explosionRadius,
                                                      float damageMin, float damageMax, bool rightDirection,
                                                      float stunTimeMin, float stunTimeMax)
            : base(sender, blastOnEnemies, explosionRadius, damageMin, damageMax,
                   BaseUnitController.DamageAttackType.Special1Attack, rightDirection)
        {
            StunTimeMin = stunTimeMin;
            StunTimeMax = stunTimeMax;
        }
    }

    private AzmadeaLandingExplosionEffectParametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        parametrs = (AzmadeaLandingExplosionEffectParametrs)prms;
    }

    protected override float ApplyDamage(BaseUnitController target)
    {
        // Mathf.Lerp clamps its factor to 0..1. A multiplicator of 0 gives StunTimeMin and 1 gives
        // StunTimeMax; for example, min 1, max 3, and a multiplicator of 0.5 give 2 seconds.
        var stunTime = Mathf.Lerp(parametrs.StunTimeMin, parametrs.StunTimeMax, GetCurrentAOEMultiplicator(target.Position));
        var damage = base.ApplyDamage(target);
        if (damage > 0f && !target.IsDead())
        {
            target.StatusesContainer.AttachStatus(new StunStatus(stunTime));
        }
        return damage;
    }
}
