/*
 * Base for melee enemies: it shortens the stopping distance to 0.1 and deals physical damage on
 * the attack event only if the target is still in reach and in front. It also resets the attack
 * cooldown in full on the second special animation event.
 */
using UnityEngine;

public abstract class BasicMeleeController : BaseEnemyController
{
    protected override void Awake()
    {
        base.Awake();

        DesiredTargetDistance = 0.1f;

        BodyAnimator.AnimEventOnSpecial2 += AnimEventOnSpecialAttack2;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void MakeAttack(bool isCritical)
    {
        if (Target != null && !Target.IsDead() && CanAttackTarget(true))
        {
            float dmg = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));
            Target.ReceiveDamage(DamageType.Physical, dmg, isCritical, this, DamageAttackType.BaseAttack);
        }
        base.MakeAttack(isCritical);
    }

    protected virtual void AnimEventOnSpecialAttack2()
    {
        ResetAttackDelay();
    }
}
