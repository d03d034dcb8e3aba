/*
 * Base for ranged enemies: on the attack event it has the subclass spawn a projectile, but only if
 * the target is still in range and in front, and then resets the cooldown either way.
 */
using UnityEngine;

public abstract class BasicRangeController : BaseEnemyController
{
    protected abstract void spawnBullet(bool isCritical);

    protected float AttackBulletSpeed
    {
        get
        {
            return ((RangedEnemyStats)Stats).AttackBulletSpeed;
        }
    }

    protected override void MakeAttack(bool isCritical)
    {
        if (Target != null && !Target.IsDead() && CanAttackTarget(true))
        {
            spawnBullet(isCritical);
        }
        base.MakeAttack(isCritical);
    }
}
