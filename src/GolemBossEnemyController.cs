/*
 * A golem boss that gains a healing, invulnerable recovery status while its summoned minibosses
 * are alive. OnMinibossSummonSpawned attaches that status and switches the skeleton to its
 * summoning state. Update removes the status and switches the state back once the summon spawner
 * reports no summoned units. Its attack rolls physical damage from the AttackPower and AttackBonus
 * stats before running the base attack logic. Stats, effects and sounds are the base members cast
 * to their golem-boss types.
 */
using UnityEngine;

public class GolemBossEnemyController : BaseBossController
{
    private MinibossSummonController SummonSpawner;

    private GolemBossStats GolemBossStats { get { return (GolemBossStats)Stats; } }
    public GolemBossEffects GolemBossEffects { get { return (GolemBossEffects) UnitEffects; } }
    
    public GolemBossSoundList GolemBossSounds { get { return (GolemBossSoundList) Sounds; } }

    /// <summary>
    /// Uses `as`, so this is null when the body animator is of another type.
    /// </summary>
    private GolemBossSkeletonAnimation GolemBossSkeletonAnimation => BodyAnimator as GolemBossSkeletonAnimation;

    protected override void Awake()
    {
        base.Awake();
        // The spawner is looked up on the same GameObject. Update needs it to tell when the
        // summons are gone.
        SummonSpawner = GetComponent<MinibossSummonController>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override Vector3 GetStunEffectPosition()
    {
        return new Vector3(0.14F, 1.897f, 0f);
    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new GolemBossStats(level);
    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return UnityBone.BoneTranslator.BoneForArrowGolem.Contains(bone.Name);
    }

    protected override bool DefaultDirectionRight => true;

    protected override void MakeAttack(bool isCritical)
    {
        if (Target != null && !Target.IsDead() && CanAttackTarget())
        {
            // Damage is only dealt to a living target that can still be attacked, and the base
            // attack runs whether or not damage was dealt.
            float NextAttackDamage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));
            Target.ReceiveDamage(DamageType.Physical, NextAttackDamage, isCritical, this, DamageAttackType.BaseAttack);
        }

        base.MakeAttack(isCritical);
    }

    protected override bool IsInAttakingState()
    {
        // Keeps the boss counted as attacking while summoned units exist, even when the base state
        // is idle.
        return base.IsInAttakingState() || MinibossSummonController.HasSummonedUnits();
    }

    private GolemBossRecoveryStatus RecoveryStatus;

    public override void OnMinibossSummonSpawned()
    {
        base.OnMinibossSummonSpawned();
        // Each summon wave replaces the stored status with a new one, built from the heal delay
        // and amount in the boss stats.
        RecoveryStatus = new GolemBossRecoveryStatus(GolemBossStats.RecoveryHealTickDelay, 
            GolemBossStats.RecoveryHealTickAmout);
        StatusesContainer.AttachStatus(RecoveryStatus);
        GolemBossSkeletonAnimation.SwitchSummoningState(true);
    }

    protected override void Update()
    {
        base.Update();
        // The recovery check is skipped while the boss is dead, its AI is off, or the game is
        // missing or paused.
        if (IsDead() || !IsAIEnabled || !GameLoader.Game || GameLoader.Game.IsPaused())
            return;

        // Clearing the reference after removal lets the next summon wave attach a new status.
        if (RecoveryStatus != null && !SummonSpawner.HasSummonedUnits())
        {
            StatusesContainer.RemoveStatus(RecoveryStatus);
            RecoveryStatus = null;
            GolemBossSkeletonAnimation.SwitchSummoningState(false);
        }
    }
}
