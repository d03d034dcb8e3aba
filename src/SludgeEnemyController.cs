/*
 * Ranged enemy driven through SludgeAnimator that alternates between two states: appeared, when it
 * can be hit and can shoot, and disappeared, when it can move and is invulnerable.
 * StartSpecialIfNeed hides once HideCooldown has elapsed if the sludge was damaged or cannot
 * attack its target. It resurfaces when MoveCooldown elapses, or earlier once it has stopped
 * walking within attack reach. Bullets aim at the target's position at firing, and death can play
 * a blast that leaves a poison explosion.
 */
using System.Linq;
using UnityEngine;
using UnityBone;

public class SludgeEnemyController : BasicRangeController {

    #region Params
    private Bone attachArrowBoneBegin;

    private float HideCooldown;
    private float MoveCooldown;

    /// <summary>
    /// Set by any damage and cleared only when the sludge hides, so one hit while appeared forces a
    /// hide once HideCooldown allows.
    /// </summary>
    private bool IsUnderAttack = false;
    #endregion

    #region MonoBehaviour
    public override void Initialize(UnitStats stats) {
        base.Initialize(stats);
        // Both cooldowns start full, so a fresh sludge cannot hide until HideCooldown runs out.
        MoveCooldown = sludgeStats.MoveCooldown;
        HideCooldown = sludgeStats.HideCooldown;
    }

    private SludgeSkeletonAnimation SludgeAnimator { get { return (SludgeSkeletonAnimation)BodyAnimator; } }
    private SludgeStats sludgeStats { get { return (SludgeStats)Stats; } }
    public SludgeEffects sludgeEffects { get { return (SludgeEffects)UnitEffects; } }
    private SludgeSoundList SludgeSounds { get { return (SludgeSoundList)Sounds; } }

    protected override bool CanMove { get { return SludgeAnimator.IsDisappeared(); } }
    public override bool isInvulnerable() {
        // Invulnerable whenever IsAppeared is false, not only when fully disappeared.
        return !SludgeAnimator.IsAppeared() || base.isInvulnerable();
    }

    protected override UnitStats CreateUnitStats(int level) {
        return new SludgeStats(level);
    }

    protected override bool DefaultDirectionRight { get { return false; } }


    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        attachArrowBoneBegin = BoneManager["bone7"];
        attachArrowBoneBegin.Activate(true);

        SludgeAnimator.DeathBlast += SludgeEnemyControllerDeathBlast;
    }

    protected override bool CanAttackTarget(bool checkDirection) {
        return SludgeAnimator.IsAppeared() && base.CanAttackTarget(checkDirection);
    }

    protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType) {
        IsUnderAttack = true;
        base.onDamageReceived(damage, sender, attackType);
    }

    protected override void onStunned(bool stunned) {
        // A stun is ignored while appeared; an unstun always reaches the base.
        if (!stunned || !SludgeAnimator.IsAppeared()) {
            base.onStunned(stunned);
        }
    }

    /// <summary>
    /// Update cooldowns.
    /// </summary>
    protected override void UpdateCooldowns() {
        base.UpdateCooldowns();

        // Clamped at zero so the <= 0 and < Epsilon checks hold.
        HideCooldown = Mathf.Max(HideCooldown - Time.deltaTime, 0);
        MoveCooldown = Mathf.Max(MoveCooldown - Time.deltaTime, 0);
    }

    /// <summary>
    /// Activate the ability.
    /// </summary>
    protected override bool StartSpecialIfNeed() {
        if (SludgeAnimator.IsAppeared() && HideCooldown <= 0) {
            // Hiding restarts MoveCooldown, so the sludge stays under that long unless it stops
            // walking within attack reach first.
            if (IsUnderAttack || !CanAttackTarget(false, true)) {
                IsUnderAttack = false;
                MoveCooldown = sludgeStats.MoveCooldown;

                PlaySoundEffect(SludgeSounds.FadeOut);
                SludgeAnimator.Disappear();

                return true;
            }
        }
        if (SludgeAnimator.IsDisappeared()) {
            // Resurfacing stops movement and restarts HideCooldown, which blocks the next hide.
            if (MoveCooldown < float.Epsilon || (!BodyAnimator.Walking && CanAttackTarget(false, false))) {
                CancelMovement();

                PlaySoundEffect(SludgeSounds.FadeIn);
                HideCooldown = sludgeStats.HideCooldown;
                SludgeAnimator.Appear();

                return true;
            }
        }
        return base.StartSpecialIfNeed();
    }

    protected override bool CheckBoneForAttachArrow(Bone bone) {
        return BoneTranslator.BoneForArrowSludge.Contains(bone.Name);
    }

    /// <summary>
    /// Spawn the bullet.
    /// </summary>
    /// <param name="isCritical">
    /// A <see cref="System.Boolean"/>
    /// </param>
    protected override void spawnBullet(bool isCritical) {
        float damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));
        // Min and max damage are the same single roll, and the bullet heads for where the target
        // stands at firing.
        EffectsManager.PlayEffect(sludgeEffects.Bullet, attachArrowBoneBegin.transform.position, new SludgeBulletEffect.SludgeBulletEffectParametrs(this, Target.Position, AttackBulletSpeed, damage, damage,
            sludgeStats.MaxBulletDistance, sludgeStats.ExplosionRadius));
    }

    /// <summary>
    /// Knockback is ignored entirely.
    /// </summary>
    public override void KnockbackTo(BaseUnitController sender, Vector3 targetPosition, float targetTime) { }

    public override void PlayDieAnimation() {
        // The blast animation raises DeathBlast, subscribed in Start, which spawns the poison
        // explosion.
        if (sludgeStats.ExplosionDeathEnabled) {
            SludgeAnimator.DeathWithBlast();
        } else {
            base.PlayDieAnimation();
        }
    }

    private void SludgeEnemyControllerDeathBlast() {
        // Ticks per second become a tick duration, so 4 per second gives 0.25 s; a rate of 0 gives
        // an infinite duration through float division.
        EffectsManager.PlayEffect(sludgeEffects.DeathExplosion, Position, new SludgeExplostionDeath.SludgeExplostionDeathParametrs(this, false, sludgeStats.ExplosionDeathRadius,
            1.0f / sludgeStats.ExplosionDeathPoisonTicksPerSecond, sludgeStats.ExplosionDeathPoisonTickDamage, sludgeStats.ExplosionDeathPoisonTicksCount));
    }

    #endregion

}
