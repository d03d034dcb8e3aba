/*
 * Implements the Viking hero's combat: basic and combo-finish swings plus four specials. These are
 * a three-wave sword effect, a multi-hit Jugger state, a navmesh dash and an anvil storm. Each
 * special is begun by a Start method and resolved by the matching make method, which is an
 * override of a base-class hook. State is split between this class (InAnvilStorm, the remaining
 * Jugger hit count, sound loop ids) and VikingSkeletonAnimation, whose IsJugger flag and current
 * state define the Jugger and dash phases. Those phases gate invulnerability, walking, attacking
 * and skill use. Animator events end the dash and play footsteps, and the anvil storm effect calls
 * EndSpecialEx when it finishes.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(VikingSoundsList))]
public class VikingHeroController : BaseHeroController
{
    /// <summary>
    /// The dash aims DashSpeed * 2 units ahead. For example, DashSpeed 6 gives a 12-unit target and
    /// a 12-unit navmesh search radius.
    /// </summary>
    private const float MaxDashTime = 2f;

    private UnityBone.Bone PivotFireball;
    /// <summary>
    /// Holds the Jugger hits left. It is set in StartSpecial2 and decremented by each makeSpecial2
    /// until it reaches zero, which ends the state.
    /// </summary>
    private int juggerAttackCount;
    private VikingSoundsList sounds;

    /// <summary>
    /// The 'as' cast yields null when Stats is another type, while VikingEffects uses a direct cast
    /// that throws instead.
    /// </summary>
    public VikingStats vikingStats { get { return this.Stats as VikingStats; } }
    public VikingEffects VikingEffects { get { return (VikingEffects)this.UnitEffects; } }
    /// <summary>
    /// True from StartSpecialEx until the storm effect calls EndSpecialEx. While true, the hero is
    /// invulnerable and collects no special points.
    /// </summary>
    public bool InAnvilStorm { get; private set; }
    private UnityBone.Bone attackPoint;
    private UnityBone.Bone special1AttackPoint;
    private UnityBone.Bone dashEffectPoint;

    /// <summary>
    /// Ids returned by PlaySoundEffectLoop, kept so the matching loop can be stopped later.
    /// </summary>
    private string juggerLoopClipId;
    private string anvilStormCastSoundId;

    public VikingHeroController()
    {
        this.heroId = PlayerInfo.HeroId.Viking;
    }

    public override Vector3 GetStunEffectPosition()
    {
        return new Vector3(0f, 1.45f, 0f);
    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return UnityBone.BoneTranslator.BoneForArrowViking.Contains(bone.Name);
    }

    public override bool isInvulnerable()
    {
        return isDashing() || isInJuggerState() || InAnvilStorm || base.isInvulnerable();
    }

    public override bool IsInAttackingState()
    {
        // The Jugger state overrides everything else, so the hero never counts as attacking then,
        // even while dashing.
        return !isInJuggerState() && (isDashing() || base.IsInAttackingState() || this.InAnvilStorm);
    }

    public override void StartWalking()
    {
        if (!isInJuggerState())
        {
            base.StartWalking();
        }
    }

    public override bool CanUseSkills()
    {
        return base.CanUseSkills() && !isInJuggerState();
    }

    public override void StartSpecial2()
    {
        // Slowdown and damage-over-time statuses are cleared both when the Jugger starts and again
        // on every Jugger hit.
        StatusesContainer.RemoveStatusesOfGroup(UnitStatusGroup.Slowdown | UnitStatusGroup.DamageOnTime);
        // The hit count and JuggerType are set before base.StartSpecial2. The setter clamps the
        // level - 1 value to 0..2.
        juggerAttackCount = vikingStats.JuggerAttackCount;
        ((VikingSkeletonAnimation)BodyAnimator).JuggerType = vikingStats.JuggerLevel - 1;
        juggerLoopClipId = PlaySoundEffectLoop(sounds.Jagger);
        base.StartSpecial2();
    }

    protected override void makeSpecial2()
    {
        StatusesContainer.RemoveStatusesOfGroup(UnitStatusGroup.Slowdown | UnitStatusGroup.DamageOnTime);
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            if (!enemy.IsDead())
            {
                var offs = enemy.Position - Position;
                // The hit area is a box of attack reach on both sides of the hero, with no facing
                // test and no invulnerability check.
                if (Mathf.Abs(offs.x) <= attackDistanceX && Mathf.Abs(offs.z) <= attackDistanceZ)
                {
                    var damage = rollDamage(vikingStats.StatValue(StatsDB.StatId.AttackPower) * vikingStats.JuggerAttackRate, vikingStats.StatValue(StatsDB.StatId.AttackBonus));
                    enemy.ReceiveDamage(BaseUnitController.DamageType.Physical, damage, false, this, BaseUnitController.DamageAttackType.Special2Attack);
                }
            }
        }

        juggerAttackCount--;

        // When the count runs out, the loop sound stops and CancelJugger clears IsJugger. This
        // re-enables walking and skills. For example, JuggerAttackCount 3 ends the state on the
        // third call.
        if (juggerAttackCount <= 0)
        {
            StopSoundEffect(juggerLoopClipId);
            ((VikingSkeletonAnimation)BodyAnimator).CancelJugger();
        }

        base.makeSpecial2();
    }

    public override void StartSpecial1()
    {
        PlaySoundEffect(sounds.SwordOfVegancy);
        base.StartSpecial1();
    }

    protected override void makeSpecial1()
    {
        // Each wave rolls its damage independently before scaling by its own factor, so the three
        // waves can differ beyond their factors.
        var dmg1 = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * vikingStats.SwordOfVengeanceDamageFactorWave1;
        var dmg2 = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * vikingStats.SwordOfVengeanceDamageFactorWave2;
        var dmg3 = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * vikingStats.SwordOfVengeanceDamageFactorWave3;
        var stunTimes = new float[]
        {
            vikingStats.SwordOfVengeanceStunTime1,
            vikingStats.SwordOfVengeanceStunTime2,
            vikingStats.SwordOfVengeanceStunTime3,
        };
        EffectsManager.PlayEffect(VikingEffects.SwordOfVengeance,
            special1AttackPoint.transform.position,
            new SwordOfVengeanceEffect.SwordOfVengeanceEffectParams(this, true,
                turnedRight,
                new []{dmg1, dmg2, dmg3},
                stunTimes,
                vikingStats.SwordOfVengeanceLevel > 3));
        base.makeSpecial1();
    }

    protected override void Awake()
    {
        base.Awake();
        // RequireComponent makes Unity add VikingSoundsList to the object, so this lookup finds
        // one.
        sounds = GetComponent<VikingSoundsList>();
        // Dash end relies on the animator's Special3Finished event, which restores the collider
        // and normal speed.
        BodyAnimator.Special3Finished += AnimEventDashFinished;
        BodyAnimator.AnimEventOnStep += AnimEventOnStep;
    }

    protected override void Start()
    {
        base.Start();
        // Runs after base.Start so that stats and BoneManager can be read. Cooldowns are copied
        // from stats once, here. PivotFireball and dashEffectPoint use the same bone.
        sounds.Dash.MapLevel = vikingStats.DashLevel;
        special1Cooldown = vikingStats.SwordOfVengeanceCooldown;
        special2Cooldown = vikingStats.JuggerCooldown;
        special3Cooldown = vikingStats.DashCooldown;
        PivotFireball = BoneManager["left_hand03"];
        special1AttackPoint = BoneManager["special1attack_point"];
        attackPoint = BoneManager["finalComboAttack_point"];
        dashEffectPoint = BoneManager["left_hand03"];
        PivotFireball.Activate(true);
        attackPoint.Activate(true);
        special1AttackPoint.Activate(true);
    }

    protected override void UpdateSpecials()
    {
        if (isDashing())
        {
            // Every update spent in the dash state attaches a new StunStatus to each living,
            // non-invulnerable enemy within DashStunRadius.
            ApplyDashStun();
        }
    }

    public override void StartAttack()
    {
        base.StartAttack();
        switch (CurrentAttackIndex)
        {
            case AttackIndex.Attack1:
                PlaySoundEffect(sounds.Attack1);
                break;
            case AttackIndex.Attack2:
                PlaySoundEffect(sounds.Attack2);
                break;
            case AttackIndex.Attack3:
                PlaySoundEffect(sounds.Attack3);
                break;
            case AttackIndex.AttackFinal:
                PlaySoundEffect(sounds.AttackComboFinish);
                break;
            default:
                // An unknown attack index throws after base.StartAttack has already run.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override bool CanAttackTarget(BaseEnemyController enemy)
    {
        if (!base.CanAttackTarget(enemy))
            return false;

        var offset = enemy.Position - Position;
        // Both bounds are strict, and the enemy must be on the facing side. An enemy at exactly
        // the hero's x counts as behind a right-facing hero.
        return Mathf.Abs(offset.x) < attackDistanceX && Mathf.Abs(offset.z) < attackDistanceZ && offset.x > 0 == turnedRight;
    }

    protected override void makeAttack()
    {
        // hitAny marks the first enemy that took positive damage. The critical effect also
        // requires nextAttackIsCritical.
        bool hitAny = false;
        var criticalHitPosition = Vector3.zero;
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            if(CanAttackTarget(enemy))
            {
                var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));
                float realDamage = enemy.ReceiveDamage(BaseUnitController.DamageType.Physical, damage, nextAttackIsCritical, this, BaseUnitController.DamageAttackType.BaseAttack);
                if (realDamage > 0f && !hitAny)
                {
                    hitAny = true;
                    criticalHitPosition = enemy.Position;
                }
            }
        }

        if (hitAny && nextAttackIsCritical)
        {
            EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.HeroCriticalHit, criticalHitPosition, null);
        }

        // OnAttackHit fires once per swing, no matter how many enemies took damage.
        if (hitAny)
            heroStats.OnAttackHit(this);

        base.makeAttack();
    }

    protected override void makeComboFinishAttack()
    {
        bool hitAny = false;
        var criticalHitPosition = Vector3.zero;
        var distSq = vikingStats.ComboFinishAttackDistance * vikingStats.ComboFinishAttackDistance;
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            if(!enemy.IsDead())
            {
                var offset = enemy.Position - Position;
                // The range is a circle of ComboFinishAttackDistance, limited to the half in front
                // of the hero by the sign of x.
                if (offset.sqrMagnitude <= distSq && offset.x > 0 == turnedRight)
                {
                    var damage = rollDamage(vikingStats.StatValue(StatsDB.StatId.AttackPower) * vikingStats.ComboFinishAttackRate, Stats.StatValue(StatsDB.StatId.AttackBonus));
                    var realDamage = enemy.ReceiveDamage(BaseUnitController.DamageType.Physical, damage, nextAttackIsCritical, this, BaseUnitController.DamageAttackType.ComboFinishAttack);
                    if (realDamage > 0f)
                    {
                        if (!hitAny)
                        {
                            hitAny = true;
                            criticalHitPosition = enemy.Position;
                        }

                        // An enemy closer on x than ComboFinishKnockbackDistance is pushed out to
                        // that distance. For example, a distance of 3 and an enemy 1 unit away
                        // give a 2-unit knockback.
                        if (Mathf.Abs(offset.x) < vikingStats.ComboFinishKnockbackDistance)
                        {
                            var dst = vikingStats.ComboFinishKnockbackDistance - Mathf.Abs(offset.x);
                            var deltaPos = new Vector3(turnedRight ? dst : -dst, 0f);
                            enemy.KnockbackTo(this, enemy.Position + deltaPos, vikingStats.ComboFinishKnockbackTime);
                        }
                    }
                }
            }
        }

        if (hitAny && nextAttackIsCritical)
        {
            EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.HeroCriticalHit, criticalHitPosition, null);
        }

        // The finish effect plays whether or not anything was hit.
        EffectsManager.PlayEffect(VikingEffects.ComboFinishHit, attackPoint.transform.position, new BerserkerComboFinishHit.BerserkerComboFinishHitParams(rightDirection: turnedRight, position: attackPoint.transform.position));

        base.makeComboFinishAttack();
    }

    public override void StartSpecial3()
    {
        if (IsImmobilized()) return;

        var dashMaxDistance = vikingStats.DashSpeed * MaxDashTime;
        var dest = this.Position + currentDirection * dashMaxDistance;
        NavMeshHit hit;
        // SamplePosition finds the nearest navmesh point within dashMaxDistance of the target
        // spot. If there is none, the dash does not start and no effect, sound or base call
        // happens.
        var success = NavMesh.SamplePosition(dest, out hit, dashMaxDistance, navigator.areaMask);
        if (success)
        {
            base.StartSpecial3();
            // The collider stays off until AnimEventDashFinished turns it back on.
            SetColliderEnabled(false);
            var speed = vikingStats.DashSpeed;
            navigator.speed = speed;
            CurrentVelocity = currentDirection * speed;
            navigator.SetDestination(hit.position);
            // Facing follows the dash direction, and a direction with x of exactly 0 faces left.
            turnedRight = (currentDirection.x > 0f);

            EffectsManager.PlayEffect(VikingEffects.Dash,
                dashEffectPoint.transform.position,
                new BerserkerDashEffect.BerserkerDushEffectParams(turnedRight, vikingStats.DashLevel - 1, dashEffectPoint.transform));
            PlaySoundEffect(sounds.Dash);

            StatusesContainer.RemoveStatusesOfGroup(UnitStatusGroup.Slowdown);
        }
    }

    protected override int GetSpecialExMaxPoints()
    {
        return vikingStats.AnvilStormMaxKillsForCharge;
    }

    /// <summary>
    /// Kills made during the storm do not charge the next storm.
    /// </summary>
    protected override bool CanGetSpecialPoints()
    {
        return !InAnvilStorm;
    }

    protected override void makeSpecialEx()
    {
        // One damage roll is shared by every anvil, scaled by AnvilDamageFactor.
        var dmg = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus)) * vikingStats.AnvilDamageFactor;
        // EndSpecialEx is passed as the callback that the effect invokes to end the storm state.
        var parameters = new BerserkerAnvilStormEffect.AnvilStormParametrs(this, EndSpecialEx,
            Position,
            vikingStats.AnvilsAmount, vikingStats.AnvilsFallDuration,
            dmg, vikingStats.AnvilStormRadius, vikingStats.AnvilStormStunTime,
            sounds.AnvilStormFalling, sounds.AnvilStormBlast);
        EffectsManager.PlayEffect(VikingEffects.AnvilStorm, Vector3.zero, parameters);

        base.makeSpecialEx();
    }

    public override void StartSpecialEx()
    {
        InAnvilStorm = true;
        anvilStormCastSoundId = PlaySoundEffectLoop(sounds.AnvilStormCast);
        base.StartSpecialEx();
    }

    /// <summary>
    /// Undoes StartSpecialEx: it clears the flag, stops the cast loop and lets the animator leave
    /// the looping storm state.
    /// </summary>
    void EndSpecialEx()
    {
        InAnvilStorm = false;
        StopSoundEffect(anvilStormCastSoundId);
        ((VikingSkeletonAnimation)BodyAnimator).CancelAnvilStorm();
    }


    public override void Victory()
    {
        PlaySoundEffect(sounds.WinMotion);
        base.Victory();
    }

    public override void onDie()
    {
        PlaySoundEffect(sounds.Die);
        base.onDie();
    }

    private bool isInJuggerState()
    {
        return ((VikingSkeletonAnimation)this.BodyAnimator).IsJugger;
    }

    private bool isDashing()
    {
        // Dashing is defined purely by the animator being in the Special3 state.
        return BodyAnimator.CurrentState == CharacterAnimationState.Special3;
    }

    private void ApplyDashStun()
    {
        var distSq = vikingStats.DashStunRadius * vikingStats.DashStunRadius;
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            if (!enemy.IsDead() && !enemy.isInvulnerable())
            {
                var offs = enemy.Position - Position;
                if (offs.sqrMagnitude <= distSq)
                {
                    enemy.StatusesContainer.AttachStatus(new StunStatus(vikingStats.DashStunTime));
                }
            }
        }
    }

    void AnimEventDashFinished()
    {
        CancelMovement();
        SetColliderEnabled(true);
        // Speed returns to the MoveSpeed stat, replacing the DashSpeed set in StartSpecial3.
        float speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
        CurrentVelocity = currentDirection * speed;
        navigator.speed = speed;
    }

    void AnimEventOnStep()
    {
        PlaySoundEffect(sounds.Walking);
    }

    protected override void AttachHenchmanAI()
    {
        gameObject.AddComponent<VikingHenchmanAI>();
    }

    protected override void AttachPlayerInput()
    {
        // The input component is chosen from the HUD's selected control mode, with the joystick as
        // the fallback.
        if (HUD.SelectedControllMode == GamepadController.ControllMode.Commandpad)
            gameObject.AddComponent<PlayerInputCommandpad>();
        else
            gameObject.AddComponent<PlayerInputJoystik>();
    }
}
