/*
 * A melee enemy with extra abilities on top of the base controller: a timed shield when hurt at
 * low health, a charged area power hit, a thrown hunting net, and a chance to stun on ordinary
 * attacks. StartSpecialIfNeed checks the shield, then the power hit, then the net. The shield and
 * power hit end the check by returning true, while the net only starts an animation and then falls
 * through to the base check. Animation events wired in Awake finish the power hit and the net, and
 * those events spawn the effects. Hits and knockbacks cancel a charging power hit or a held net,
 * except that a mini boss busy with either ignores them.
 */
using Gameplay.Scripts.Bubbles;
using UnityBone;
using UnityEngine;

public class TrollEnemyController : BasicMeleeController
{
    /// <summary>
    /// The shield is considered only within 2 seconds of the last damage taken.
    /// </summary>
    private const float Special1MaxLastDamageReceivedTimeOffset = 2f;
    private float lastReceivedDamageTime;
    private float special1Cooldown;

    public float PowerHitCooldown;
    /// <summary>
    /// Starting at float.MinValue means the first roll is never blocked by the one-second limit.
    /// </summary>
    private float LastPowerHitRollTime = float.MinValue;
    public bool IsChargingPowerHit;
    private Bone PowerHitAttackPoint;
    /// <summary>
    /// Set by a roll and cleared when the Special2 animation finishes; while it is true, no further
    /// rolls happen.
    /// </summary>
    public bool WannaDoPowerHit;

    private float HuntingNetCooldown;
    /// <summary>
    /// Holds the net only while it is attached to the troll's bone, from the Special3 start event
    /// until it is thrown or cancelled.
    /// </summary>
    private TrollHuntingNetBulletEffect HuntingNetEffect;

    private TrollStats trollStats
    {
        get { return (TrollStats)Stats; }
    }

    private TrollEffects TrollEffects
    {
        get { return (TrollEffects)UnitEffects; }
    }

    private TrollSkeletonAnimation TrollAnimator
    {
        get { return (TrollSkeletonAnimation)BodyAnimator; }
    }

    protected TrollSoundsList TrollSounds { get { return (TrollSoundsList)this.Sounds; } }

    protected override void Awake()
    {
        base.Awake();

        BodyAnimator.AnimEventOnSpecial2 += AnimEventOnSpecialAttack2;
        BodyAnimator.Special2Finished += AnimEventOnSpecialAttack2Finished;

        BodyAnimator.AnimEventOnSpecial3 += AnimEventOnSpecialAttack3;
        TrollAnimator.AnimEventOnSpecial3Start += AnimEventOnSpecialAttack3Start;
    }

    protected override void Start()
    {
        base.Start();
        // The power hit explosion spawns at this bone's position.
        PowerHitAttackPoint = BoneManager["attack_point"];
        PowerHitAttackPoint.Activate(true);

        // The net starts on a full cooldown, so it cannot be thrown the moment the troll spawns.
        HuntingNetCooldown = trollStats.HuntingNetCooldown;
    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new TrollStats(level);
    }

    /// <summary>
    /// Returns whether the interruption may go ahead. When it does, a held net is cancelled and any
    /// charging is dropped.
    /// </summary>
    private bool BreakAbilities()
    {
        if (IsMiniBoss)
        {
            if (IsChargingPowerHit || HuntingNetEffect)
                return false;
        }
        
        if (HuntingNetEffect)
        {
            HuntingNetEffect.CancellEffect();
            HuntingNetEffect = null;
        }
        IsChargingPowerHit = false;
        return true;
    }

    protected override bool InterruptByHit()
    {
        if (BreakAbilities())
            return base.InterruptByHit();
        return false;
    }

    public override void KnockbackTo(BaseUnitController sender, Vector3 targetPosition, float targetTime)
    {
        if (BreakAbilities())
            base.KnockbackTo(sender, targetPosition, targetTime);
    }

    private void RollSmashHit()
    {
        if (!trollStats.Special2Enabled)
            return;
        if (WannaDoPowerHit)
            return;
        // Rolls at most about once per second, with a 50% chance each time. For example, after a
        // roll at 10.0 s, calls at 10.4 s and 10.9 s do nothing, and a call at 11.1 s rolls again.
        if (LastPowerHitRollTime + 1F < Time.timeSinceLevelLoad)
        {
            LastPowerHitRollTime = Time.timeSinceLevelLoad;
            WannaDoPowerHit = Random.value < 0.5f;

        }
    }

    protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
    {
        // Records the damage time before the base handler runs, so the shield check sees the
        // latest hit.
        lastReceivedDamageTime = Time.timeSinceLevelLoad;
        RollSmashHit();
        base.onDamageReceived(damage, sender, attackType);
    }

    protected override void UpdateCooldowns()
    {
        if (special1Cooldown > 0)
        {
            special1Cooldown -= Time.deltaTime;
        }
        // This public field counts down from its starting value at spawn, and from
        // Special2Cooldown after each power hit starts.
        if (PowerHitCooldown > 0)
        {
            PowerHitCooldown -= Time.deltaTime;
        }
        if (HuntingNetCooldown > 0)
        {
            HuntingNetCooldown -= Time.deltaTime;
        }
        base.UpdateCooldowns();
    }

    protected override bool CheckBoneForAttachArrow(Bone bone)
    {
        return BoneTranslator.BoneForArrowTroll.Contains(bone.Name);
    }

    protected override bool StartSpecialIfNeed()
    {
        if (trollStats.Special1Enabled)
        {
            // Comparing with float.Epsilon treats any cooldown at or below zero as ready.
            if (special1Cooldown < float.Epsilon)
            {
                var receiveDamageOffset = Time.timeSinceLevelLoad - lastReceivedDamageTime;
                // Ratio of current to maximum health, compared with Special1MinHealthFactor below.
                var health = (this.Health / this.MaxHealth);
                if (receiveDamageOffset <= Special1MaxLastDamageReceivedTimeOffset
                    && health <= trollStats.Special1MinHealthFactor)
                {
                    StatusesContainer.AttachStatus(new ShieldUpStatus(GetPivotPopoverEffects(), 
                        trollStats.Special1StatusTime, trollStats.Special1BlockChance,trollStats.Special1BlockAmount));
                    BabbleController.Say(CharacterBabble.Emotion1);
                    special1Cooldown = trollStats.Special1DelaySeconds;
                    return true;
                }
            }
        }
        // Needs a pending roll, the ability enabled, its cooldown ready and CanAttackTarget(false)
        // to pass.
        if (WannaDoPowerHit && trollStats.Special2Enabled && PowerHitCooldown < float.Epsilon && CanAttackTarget(false))
        {
            StartPowerHit();
            return true;
        }

        if (trollStats.HuntingNetEnabled
            && HuntingNetCooldown < float.Epsilon
            && Target
            && !Target.IsDead())
        {
            var sqrDistanceToTarget = (Target.Position - Position).sqrMagnitude;
            // Squared distances avoid a square root. For example, a minimum of 3 and a maximum of
            // 10 accept squared distances from 9 to 100.
            if (sqrDistanceToTarget >= trollStats.HuntingNetMinDistance * trollStats.HuntingNetMinDistance
                && sqrDistanceToTarget <= trollStats.HuntingNetMaxDistance * trollStats.HuntingNetMaxDistance)
            {
                BabbleController.Say(CharacterBabble.Emotion2);
                CancelMovement();
                // Only the animation starts here. The net is created by the Special3 start event
                // and thrown by the Special3 event.
                BodyAnimator.Special3();
                HuntingNetCooldown = trollStats.HuntingNetCooldown;
            }
        }

        // Starting the net does not return true, so the base controller can still start its own
        // special in the same check.
        return base.StartSpecialIfNeed();
    }


    protected override void MakeAttack(bool isCritical)
    {
        RollSmashHit();
        if (trollStats.Specia3Enabled && Target
            && !Target.IsDead() && CanAttackTarget(true))
        {
            // Rolled on every qualifying attack; the stun lands when the roll is below
            // Specia3StunChance.
            float attackChance = UnityEngine.Random.Range(0f, 1f);
            if (attackChance < trollStats.Specia3StunChance)
            {
                Target.StatusesContainer.AttachStatus(new StunStatus(trollStats.Specia3StunTime));
            }
        }
        base.MakeAttack(isCritical);
    }

    protected void StartPowerHit()
    {
        IsChargingPowerHit = true;
        // The cooldown starts when charging begins, not when the blast lands.
        PowerHitCooldown = trollStats.Special2Cooldown;
        PlaySoundEffect(TrollSounds.SuperHitCarge);
        CancelMovement();
        BodyAnimator.Special2();
    }

    protected override void AnimEventOnSpecialAttack2()
    {
        base.AnimEventOnSpecialAttack2();
        // The rolled attack damage is scaled by the factor and passed as both minimum and maximum,
        // so the blast deals one fixed amount. For example, a roll of 20 with a factor of 2.5
        // gives 50.
        var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus))
                     * trollStats.Special2DamageFactor;
        EffectsManager.PlayEffect(TrollEffects.PowerHit, PowerHitAttackPoint.transform.position,
            new TrollPowerHitEffect.PowerHitEffectParameters(this, false, trollStats.Special2Radius,
                damage, damage,  DamageAttackType.Special2Attack, true, trollStats.Special2StunChance, trollStats.Special2StunTime));

        PlaySoundEffect(TrollSounds.SuperHitBlast);
        // Only charging is cleared here; WannaDoPowerHit is cleared when the animation finishes.
        IsChargingPowerHit = false;
    }

    protected void AnimEventOnSpecialAttack2Finished()
    {
        IsChargingPowerHit = false;
        WannaDoPowerHit = false;
    }

    protected virtual void AnimEventOnSpecialAttack3Start()
    {
        // Without a target no net is spawned, and the later Special3 event then finds nothing to
        // throw.
        if (Target)
        {
            var bone = BoneManager[TrollAnimator.HuntingNetAttachBone];
            HuntingNetEffect = (TrollHuntingNetBulletEffect)EffectsManager.PlayEffect(TrollEffects.HuntingNet, Position, new TrollHuntingNetBulletEffect.TrollHuntingNetBulletEffectParameters
                (this, bone, trollStats.HuntingNetBulletSpeed, trollStats.HuntingNetImmobilizeRadius, trollStats.HuntingNetImmobilizeDuration));
        }
    }

    protected void AnimEventOnSpecialAttack3()
    {
        if (Target && HuntingNetEffect)
        {
            // The net is aimed at the target's position at this moment. Clearing the reference
            // means a later interruption cannot cancel a net that is already in flight.
            HuntingNetEffect.DetachFromParentBone(Target.Position);
            HuntingNetEffect = null;
        }
    }

}
