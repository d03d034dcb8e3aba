/*
 * Drops one anvil as a delayed ExplosionEffect. It plays a falling sound on start and a blast
 * sound when the ground decal appears. Each unit it damages that is still alive gets a stun.
 * Timing, targeting and damage falloff come from ExplosionEffect; this class adds only the stun
 * and the two sounds.
 */
using UnityEngine;

public class BerserkerAnvilInTheSkyEffect : ExplosionEffect
{
    private BerserkerAnvilInTheSkyEffectParam param;

    public class BerserkerAnvilInTheSkyEffectParam : ExplostionEffectParameters
    {
        public readonly float StunTime;
        public readonly IGRAudioClip FallingSound;
        public readonly IGRAudioClip BlastSound;


        public BerserkerAnvilInTheSkyEffectParam(BaseUnitController sender, bool blastOnEnemies, float explosionRadius,
                                        float damageMin, float damageMax,
                                        bool rightDirection,
            Vector3 position, IGRAudioClip fallingSound, IGRAudioClip blastSound, float stunTime)
            : base(sender, blastOnEnemies, explosionRadius, damageMin, damageMax, BaseUnitController.DamageAttackType.SpecialExAttack, rightDirection, position)
    {
        FallingSound = fallingSound;
        BlastSound = blastSound;
        StunTime = stunTime;
    }
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // Stored after base initialization so that ApplyDamage and ShowGroundDecal, which run
        // later from Update, can read the stun time and the sounds.
        param = (BerserkerAnvilInTheSkyEffectParam) prms;

        playSoundEffect(param.FallingSound);
    }
 
    protected override float ApplyDamage(BaseUnitController target)
    {
        var result = base.ApplyDamage(target);
        // Checked after the damage, so a unit killed by this hit is not stunned.
        if (target && !target.IsDead())
        {
            target.StatusesContainer.AttachStatus(new StunStatus(param.StunTime));
        }
        return result;
    }

    protected override void ShowGroundDecal()
    {
        base.ShowGroundDecal();
        playSoundEffect(param.BlastSound);
    }
}
