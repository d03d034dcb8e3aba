/*
 * Explosion for the troll's power hit that adds a chance to stun each target the explosion
 * actually damages. Its parameters carry the stun chance and duration alongside the base explosion
 * settings.
 */
using UnityBone;

public class TrollPowerHitEffect : ExplosionEffect
{
    public class PowerHitEffectParameters : ExplostionEffectParameters
    {
        public readonly float StunChance;
        public readonly float StunDuration;

        public PowerHitEffectParameters(BaseUnitController sender, bool blastOnEnemies, float explosionRadius, float damageMin, float damageMax, BaseUnitController.DamageAttackType attackType, bool rightDirection, float stunChance, float stunDuration)
            : base(sender, blastOnEnemies, explosionRadius, damageMin, damageMax, attackType, rightDirection)
        {
            StunChance = stunChance;
            StunDuration = stunDuration;
        }
    }

    private PowerHitEffectParameters EffectParameters;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // Cast once here, so the effect must be played with PowerHitEffectParameters.
        EffectParameters = (PowerHitEffectParameters) prms;
    }

    protected override float ApplyDamage(BaseUnitController target)
    {
        var result = base.ApplyDamage(target);
        // Targets that took no damage are never stunned.
        if (result > 0)
        {
            // A chance of 1 or more always stuns without drawing a random number. Otherwise
            // Random.value is drawn, so a chance of 0.3 stuns about three times in ten and a
            // chance of 0 never stuns.
            if (EffectParameters.StunChance >= 1f || UnityEngine.Random.value < EffectParameters.StunChance)
                target.StatusesContainer.AttachStatus(new StunStatus(EffectParameters.StunDuration));
        }
        return result;
    }
}
