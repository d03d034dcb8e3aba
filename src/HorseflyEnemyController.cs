/*
 * Melee enemy with two extra abilities. The first is a sting: once its own health falls below a
 * threshold, it flies to a point beside the target and fires a life-draining projectile. The
 * second is rage, built from hits taken, which unlocks a run of boosted strikes.
 * StartSpecialIfNeed acts as a per-call state machine over StingMoving, StingAttacking and InRage,
 * while UpdateCooldowns runs the timers and rage decay and shows one electric visual per rage
 * level. Damage comes from the Special1 and Special2 animation events wired in Start; hits,
 * knockback and stuns clear the sting states, and stuns also reset rage.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using UnityBone;

public class HorseflyEnemyController : BasicMeleeController {

    #region Params
    /// <summary>
    /// Squared tolerance: the sting flight counts as arrived within 0.3 units of
    /// StingDesiredPosition.
    /// </summary>
    private const float DesiredStingPositionAccuracySqr = 0.09f;
    private float StingCooldown;
    private float StingFireCooldown;
    private bool StingMoving;
    private bool StingAttacking;

    /// <summary>
    /// Counts recent hits, capped at RageEnableHitCount; reaching the cap starts rage on the next
    /// StartSpecialIfNeed call.
    /// </summary>
    private int RageLevel;
    private float RageHitTimer;
    private bool InRage;
    /// <summary>
    /// Rage strikes landed in the current rage; rage ends when this reaches RageAttacksCount.
    /// </summary>
    private int RageAttacks;

    private Bone RageElectricAttachBone;
    private Bone attachStingBoneBegin;
    private Vector3 StingDesiredPosition;
    #endregion

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();

        // The sting projectile spawns at this bone's position in AnimEventOnSpecial1.
        attachStingBoneBegin = BoneManager["bone14"];
        attachStingBoneBegin.Activate(true);

        BodyAnimator.AnimEventOnSpecial1 += AnimEventOnSpecial1;
        BodyAnimator.AnimEventOnSpecial2 += AnimEventOnSpecial2;

        RageElectricAttachBone = BoneManager["bone8"];
        RageElectricAttachBone.Activate(true);

        // Each electric visual is parented to bone8 at local offset (3.5, 0, 0) so it follows that
        // bone; UpdateCooldowns toggles them by rage level.
        foreach (GameObject electric in HorseflyEffects.Electrics) {
            electric.transform.parent = RageElectricAttachBone.transform;
            electric.transform.localPosition = new Vector3(3.5f, 0.0f, 0.0f);
            electric.transform.localScale = Vector3.one;
            electric.transform.localRotation = Quaternion.identity;
        }
    }

    protected override UnitStats CreateUnitStats(int level) {
        return new HorseflyStats(level);
    }

    private HorseflyStats HorseflyStats { get { return (HorseflyStats)Stats; } }
    private HorseflyEffects HorseflyEffects { get { return (HorseflyEffects)UnitEffects; } }
    private HorseflySkeletonAnimation HorseflyAnimator { get { return (HorseflySkeletonAnimation)BodyAnimator; } }
    protected HorseflySoundsList HorseflySounds { get { return (HorseflySoundsList)Sounds; } }

    private bool StingEnabled { get { return HorseflyStats.StingEnabled; } }
    private float StingHealthThreshold { get { return HorseflyStats.StingHealthThreshold; } }
    private float StingFireDelay { get { return HorseflyStats.StingFireDelay; } }
    private float StingDamageMultiplier { get { return HorseflyStats.StingDamageMultiplier; } }
    private float StingLifeDrainMultiplier { get { return HorseflyStats.StingLifeDrainMultiplier; } }
    private float StingCooldownTime { get { return HorseflyStats.StingCooldownTime; } }
    private float StingFlyDistanceMax { get { return HorseflyStats.StingFlyDistanceMax; } }
    private float StingFlySpeedMultiplier { get { return HorseflyStats.StingFlySpeedMultiplier; } }
    private float StingMaxFireDistane { get { return HorseflyStats.StingMaxFireDistane; } }
    private int StingLifeDrainTickCount { get { return HorseflyStats.StingLifeDrainTickCount; } }
    private float StingLifeDrainTickDuration { get { return HorseflyStats.StingLifeDrainTickDuration; } }
    private float StingSpeed { get { return HorseflyStats.StingSpeed; } }
    private bool RageEnabled { get { return HorseflyStats.RageEnabled; } }
    private int RageEnableHitCount { get { return HorseflyStats.RageEnableHitCount; } }
    private float RageDamageMultiplier { get { return HorseflyStats.RageDamageMultiplier; } }
    private float RageHitTimeout { get { return HorseflyStats.RageHitTimeout; } }
    private float RageAttacksCount { get { return HorseflyStats.RageAttacksCount; } }
    #endregion

    #region Abilities
    /// <summary>
    /// Minibosses and a raging horsefly refuse interruption and keep their sting states; otherwise
    /// the sting is aborted and the caller may proceed.
    /// </summary>
    private bool BreakAbilities() {
        if (IsMiniBoss || InRage) return false;
        StingAttacking = false;
        StingMoving = false;
        return true;
    }

    /// <summary>
    /// Any movement cancel, including those from CheckSpecialDistance, also ends a sting flight.
    /// </summary>
    public override void CancelMovement() {
        StingMoving = false;
        base.CancelMovement();
    }

    protected override bool DefaultDirectionRight { get { return false; } }

    protected override bool InterruptByHit() {
        // Short-circuit: when BreakAbilities refuses, the base interruption check is never
        // consulted.
        return BreakAbilities() && base.InterruptByHit();
    }

    public override void KnockbackTo(BaseUnitController sender, Vector3 targetPosition, float targetTime) {
        // Knockback applies only when BreakAbilities allows it, so minibosses and raging
        // horseflies are not pushed.
        if (BreakAbilities()) {
            base.KnockbackTo(sender, targetPosition, targetTime);
        }
    }

    protected override void onStunned(bool stunned) {
        // A stun clears rage progress and both sting states before the base stun handling; an
        // unstun only passes through.
        if (stunned) {
            ResetRage();
            StingAttacking = false;
            StingMoving = false;
        }
        base.onStunned(stunned);
    }

    protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType) {
        base.onDamageReceived(damage, sender, attackType);
        if (!InRage) {
            // With RageEnableHitCount 3, hits raise the level to 1, 2 and 3, and later hits keep
            // it at 3; each hit rearms the decay timer. Hits during rage are not counted.
            RageLevel = Math.Min(RageLevel + 1, RageEnableHitCount);
            RageHitTimer = RageHitTimeout;
        }
    }

    protected override void UpdateCooldowns() {
        if (StingCooldown > 0) {
            StingCooldown -= Time.deltaTime;
        }
        if (StingFireCooldown > 0) {
            StingFireCooldown -= Time.deltaTime;
        }
        // Every RageHitTimeout seconds without a hit drops one level and rearms the timer; at
        // level 0 the timer stays at or below zero until the next hit.
        if (!InRage && RageHitTimer > 0) {
            RageHitTimer -= Time.deltaTime;
            if (RageLevel > 0 && RageHitTimer <= 0) {
                --RageLevel;
                RageHitTimer = RageHitTimeout;
            }
        }

        // Electric i is shown only when RageLevel equals i + 1, so level 2 lights index 1 alone
        // and level 0 lights none.
        for (int i = HorseflyEffects.Electrics.Length - 1; i >= 0; --i) {
            HorseflyEffects.Electrics[i].SetActive(RageLevel == i + 1);
        }
        base.UpdateCooldowns();
    }

    protected override bool CheckBoneForAttachArrow(Bone bone) {
        return BoneTranslator.BoneForArrowHorsefly.Contains(bone.Name);
    }

    protected override bool StartSpecialIfNeed() {
        // Flight phase: once the path is computed and the unit is within 0.3 units of the point,
        // normal speed is restored and it switches to firing.
        if (StingMoving) {
            if (!navigator.pathPending) {
                if ((StingDesiredPosition - Position).sqrMagnitude <= DesiredStingPositionAccuracySqr) {
                    navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
                    CancelMovement();
                    StingMoving = false;
                    StingAttacking = true;
                }
            }
        } else if (StingAttacking && StingFireCooldown < float.Epsilon) {
            if (CheckSpecialDistance(StingMaxFireDistane)) {
                Vector3 direction = Target.Position - Position;
                UpdateTargetDirection(direction);
                BodyAnimator.Special1();
                StingFireCooldown = StingFireDelay;
            }
        } else if (!InRage && StingEnabled && Health < MaxHealth * StingHealthThreshold && StingCooldown < float.Epsilon && Target && !Target.IsDead()) {
            // The cooldown restarts even when the target is out of range or no landing point is
            // found, so a failed attempt still waits a full cooldown.
            StingCooldown = StingCooldownTime;
            Vector3 direction = Target.Position - Position;
            float sqrDistance = direction.sqrMagnitude;
            if (sqrDistance <= StingFlyDistanceMax * StingFlyDistanceMax) {
                // There are two attempts, the first facing away from the target and the second
                // toward it. Each picks a point StingFlyDistanceMax from the target, turned by a
                // random 60–120° about the vertical from forward or back depending on TurnedRight.
                for (int i = 0; i < 2; ++i) {
                    UpdateTargetDirection((i % 2 == 0) ? -direction : direction);
                    StingDesiredPosition = Target.Position + Quaternion.AngleAxis(UnityEngine.Random.Range(60.0f, 120.0f), Vector3.up) * (TurnedRight ? Vector3.forward : -Vector3.forward) * StingFlyDistanceMax;

                    NavMeshHit hit;
                    // The point is snapped to the nav mesh within the agent radius; if nothing is
                    // found, the next attempt runs, and after two failures no sting starts.
                    bool found = NavMesh.SamplePosition(StingDesiredPosition, out hit, navigator.radius, navigator.areaMask);
                    if (found) {
                        StingDesiredPosition = hit.position;
                        // The flight uses the boosted speed until arrival restores normal speed.
                        navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed) * StingFlySpeedMultiplier;
                        navigator.SetDestination(StingDesiredPosition);
                        BodyAnimator.Walking = true;
                        StingMoving = true;
                        break;
                    }
                }
            }
        } else if (!InRage && RageLevel == RageEnableHitCount && Target != null && !Target.IsDead()) {
            InRage = true;
            HorseflyEffects.InRageIndicator.SetActive(true);
            RageAttacks = 0;
        }

        // While raging, each call either closes to DesiredTargetDistance or plays Special2, whose
        // event delivers the strike.
        if (InRage) {
            if (CheckSpecialDistance(DesiredTargetDistance)) {
                BodyAnimator.Special2();
            }
        }

        // True while any ability state is active, which skips the base specials.
        return InRage || StingMoving || StingAttacking || base.StartSpecialIfNeed();
    }

    /// <summary>
    /// Measures distance to GetDesiredPosition, not to the target. If the unit can move and is
    /// farther than distance, it paths there at normal speed and returns false; otherwise it faces
    /// the target, stops and returns true. It always returns true when CanMove is false.
    /// </summary>
    private bool CheckSpecialDistance(float distance) {
        Vector3 targetMoveVector = Target.Position - Position;
        Vector3 desiredPosition = GetDesiredPosition();
        Vector3 moveVector = desiredPosition - Position;
        float sqrDistance = moveVector.sqrMagnitude;
        if (CanMove && sqrDistance > distance * distance) {
            moveVector.Normalize();
            UpdateTargetDirection(moveVector);
            navigator.SetDestination(desiredPosition);
            navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
            BodyAnimator.Walking = true;
            return false;
        }
        UpdateTargetDirection(targetMoveVector);
        CancelMovement();
        return true;
    }

    private void AnimEventOnSpecial1() {
        if (Target != null && !Target.IsDead() && Target && !Target.isInvulnerable() && !Target.IsDead()) {
            // Damage and drain come from separate rollDamage calls, each scaled by its own
            // multiplier; the effect also carries the target's arrow pivot, speed and the drain
            // tick duration and count.
            float damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * StingDamageMultiplier;
            float drainValue = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * StingLifeDrainMultiplier;
            EffectsManager.PlayEffect(HorseflyEffects.Sting, attachStingBoneBegin.transform.position, new HorseFlyStingEffect.HorseFlyStingParametrs(damage, false, Target.getArrowsAttacksPivot(), StingSpeed, this, StingLifeDrainTickDuration, drainValue, StingLifeDrainTickCount));
        }
    }

    private void ResetRage() {
        // Clears level, indicator and all electrics at once rather than waiting for
        // UpdateCooldowns to sync them.
        InRage = false;
        RageLevel = 0;
        HorseflyEffects.InRageIndicator.SetActive(false);
        for (int i = HorseflyEffects.Electrics.Length - 1; i >= 0; --i) {
            HorseflyEffects.Electrics[i].SetActive(false);
        }
    }

    private void AnimEventOnSpecial2() {
        // Only strikes that pass CanAttackTarget count, so with RageAttacksCount 3 the third
        // landed strike ends rage.
        if (Target != null && !Target.IsDead() && CanAttackTarget(true, true)) {
            float damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * RageDamageMultiplier;
            Target.ReceiveDamage(DamageType.Physical, damage, false, this, DamageAttackType.BaseAttack);
            ++RageAttacks;
            if (RageAttacks >= RageAttacksCount) {
                ResetRage();
            }
        }
    }

    protected override void MakeAttack(bool isCritical) {
        base.MakeAttack(isCritical);
    }
    #endregion

    #region Interface
    public void OnStingHit() {
        // Ends the firing phase and starts the blood-heal visual, which OnStingFade stops.
        StingAttacking = false;
        HorseflyEffects.PlayBloodHeal();
    }

    public void OnStingFade() {
        HorseflyEffects.StopBloodHeal();
    }

    public void BloodHeal(float amount) {
        // Adds amount to current health through SetHealth.
        SetHealth(Health + amount);
    }
	#endregion

}
