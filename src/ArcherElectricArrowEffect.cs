/*
 * Flies a non-explosive physical arrow. When a point hit deals positive damage, it sticks an
 * electric arrow into the target's nearest bone. That arrow carries lightning damage scaled from
 * the hit, plus the area and slowdown settings copied from the stored parameters. The stuck arrow
 * and the target's electric arrow group share one operation handle.
 */
using Common.Operations;
using UnityEngine;

public class ArcherElectricArrowEffect : LineShellEffect
{
    public ElectricStickArrowEffect AttachedArrow;

    private ArcherElectricArrowParametrs parametrs;

    public override void AddToCache()
    {
        base.AddToCache();
        AttachedArrow.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // The launch flash comes from the sender's archer effects, so Sender must be an
        // ArcherHeroController. For any other sender the as-cast gives null and this line throws.
        EffectsManager.PlayEffect((effectParams.Sender as ArcherHeroController).archerEffects.ElectricArrowStart,
            transform.position, new OneShotEffect.EffectParams(effectParams.RightDirection));
        // MakePointDamage reads these stored parameters later. The cast throws if a different
        // parameter type is passed.
        parametrs = (ArcherElectricArrowParametrs)prms;
    }

    protected override bool Explosively
    {
        get { return false; }
    }

    protected override BaseUnitController.DamageType GetTypeDamage()
    {
        return BaseUnitController.DamageType.Physical;
    }

    protected override float MakePointDamage(BaseUnitController target)
    {
        var result = base.MakePointDamage(target);
        // Only a hit that reports positive damage spawns the electric arrow. A zero or blocked hit
        // returns its result untouched.
        if (result > 0)
        {
            // Example: a hit of 40 with LightningDamageRate 0.5 gives 20 lightning damage for the
            // later strike.
            var lightningDamage = result*parametrs.LightningDamageRate;
            var bone = target.GetBoneToAttachArrow(transform.position);
            if (bone)
            {
                var arrowOperation = OperationsManager.GetNew();
                // The flying direction is -1 for a rightward shot and 1 otherwise. The effect is
                // placed at the target's position, not at the bone.
                EffectsManager.PlayEffect(AttachedArrow, 
                    target.Position, 
                    new ElectricStickArrowEffect.ElectriStickArrowParametrs(lightningDamage, parametrs.Sender,
                                                                            target,
                                                                            bone,
                                                                            transform.rotation,
                                                                            parametrs.RightDirection ? -1 : 1, arrowOperation,
                                                                            parametrs.Radius, parametrs.SlowDownTime,
                                                                            parametrs.SlowDownSpeedPenalty, 
                                                                            parametrs.SlowDownAttackPenalty 
                                                                            ));

                target.AttachArrow(arrowOperation, ArrowAttacher.ArrowGroup.Electric);
            }
        }
        return result;

    }


    /// <summary>
    /// Extends the line shell parameters with the lightning rate and slowdown settings. The attack
    /// type is always ComboFinishAttack.
    /// </summary>
    public class ArcherElectricArrowParametrs : LineShellEffectParams
    {
        public readonly float LightningDamageRate;

        public readonly float Radius;
        public readonly float SlowDownTime;
        public readonly float SlowDownSpeedPenalty;
        public readonly float SlowDownAttackPenalty;

        public ArcherElectricArrowParametrs(BaseUnitController sender, bool rightDirection, float speed, bool isCritical, float damageMin,
                                    float damageMax, 
                                    int maxHitsCount, float nextHitDamageRate,
                                    float maxDistance, bool blastOnEnemies, float explosionRadius, 
                                    float lightningDamageRate,
                                    float radius, 
            float slowDownTime,
            float slowDownSpeedPenalty,
            float slowDownAttackPenalty
            )
            : base(sender, rightDirection, speed, isCritical, damageMin, damageMax, BaseUnitController.DamageAttackType.ComboFinishAttack, maxHitsCount, nextHitDamageRate, maxDistance, blastOnEnemies, explosionRadius)
        {
            LightningDamageRate = lightningDamageRate;
            Radius = radius;
            SlowDownTime = slowDownTime;
            SlowDownSpeedPenalty = slowDownSpeedPenalty;
            SlowDownAttackPenalty = slowDownAttackPenalty;
        }
    }
}
