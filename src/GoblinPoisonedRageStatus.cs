/*
 * Timed goblin status that turns regular attacks into poison arrows. Each time BeforeRegularAttack
 * is called, the owning goblin fires one and false is returned. Its owner must be a
 * GoblinEnemyController.
 */
using UnityEngine;

public class GoblinPoisonedRageStatus : BaseCharacterStatusWithEffect
{
    public GoblinPoisonedRageStatus(float timeToLive, GoblinPoisonedRageStatusEffect statusEffectPrefab) : base(timeToLive, statusEffectPrefab)
    {

    }

    private const string StatusTag = "GoblinPoisonedRageStatus";

    private GoblinEnemyController GoblinOwner { get { return (GoblinEnemyController)Owner; } }

    protected override string IconName
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// An older status with this tag is neither removed nor blocking; the new one is attached
    /// beside it. Other statuses go to the base rule.
    /// </summary>
    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == StatusTag)
        {
            removeOld = false;
            return true;
            
        }

        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }

    public override bool BeforeRegularAttack(bool isCritical)
    {
        GoblinOwner.SpawnPoisonBullet(isCritical);
        return false;
    }    
}
