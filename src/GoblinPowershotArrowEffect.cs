/*
 * Powershot arrow built on the line shell effect. It is not explosive, it deals physical damage,
 * and it stuns each target that takes damage. On initialize, it plays the sender goblin's muzzle
 * flash at its start, facing its flight direction.
 */
using UnityEngine;

public class GoblinPowershotArrowEffect : LineShellEffect
{
    private PowershotEffectParams powershotParams;

    protected override void InitializeInternal(EffectPlayerBase.EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        powershotParams = prms as PowershotEffectParams;

        // The sender must be a GoblinEnemyController; any other sender makes this access throw.
        EffectsManager.PlayEffect(
            (effectParams.Sender as GoblinEnemyController).goblinEffects.PowershotStart,
            transform.position,
            new OneShotEffect.EffectParams(effectParams.RightDirection));
    }

    protected override bool Explosively { get { return false; } }

    /// <summary>
    /// The stun follows the base damage and is attached only when the received damage is above 0.
    /// </summary>
    protected override float ApplyDamage(BaseUnitController target)
    {
        float damageReceived = base.ApplyDamage(target);

        if (damageReceived > 0f)
        {
            target.StatusesContainer.AttachStatus(new StunStatus(powershotParams.StunDuration));
        }

        return damageReceived;

    }

    protected override BaseUnitController.DamageType GetTypeDamage()
    {
        return BaseUnitController.DamageType.Physical;
    }

    /// <summary>
    /// Keeps the stun duration. The sender, direction, speed, damage range and range limit go to
    /// the line shell parameters, and the remaining settings are fixed here.
    /// </summary>
    public class PowershotEffectParams : LineShellEffectParams
    {
        public float StunDuration;

        public PowershotEffectParams(
            BaseUnitController sender,
            bool rightDirection,
            float speed,
            float damageMin, float damageMax, 
            float maxDistance,
            float stunDuration)
            : base(sender, rightDirection, speed, false, damageMin, damageMax, BaseUnitController.DamageAttackType.BaseAttack, 1, 1f, maxDistance, false, 0f)
        {
            StunDuration = stunDuration;
        }
    }
}
