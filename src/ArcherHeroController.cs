/*
 * Arrows, the electric arrow, the trap, and the heavy shot each become an effect played through
 * EffectsManager, and their damage figures are read from Stats and archerStats at the moment of
 * the attack. Awake hooks three animation events of the skeleton: the heavy-shot charge effect,
 * the blink start effect, and the blink move then fire on animation frames, not when the special
 * is started. StartSpecial3 picks the blink point first and keeps it in blinkTargetPosition until
 * the blink event moves the archer there. Start copies the three special cooldowns from
 * archerStats and looks up the shot point bone.
 */
using UnityEngine;

/// <summary>
/// Archer hero. Regular attacks shoot arrows along the facing, the combo finisher an electric
/// arrow. Special 1 lays a trap, special 2 fires an explosive heavy shot and special 3 blinks the
/// archer along the facing.
/// </summary>
public class ArcherHeroController : BaseHeroController
{
    private const string ShotPointBoneName = "shot_point";

    /// <summary>
    /// Stays null until Start finds the bone, or for good when the skeleton has none.
    /// </summary>
    private UnityBone.Bone shotPoint;
    /// <summary>
    /// Written by StartSpecial3 and read later by AnimEventOnBlink, so it must outlive the
    /// animation between them.
    /// </summary>
    private Vector3 blinkTargetPosition;

    public ArcherStats archerStats { get { return Stats as ArcherStats; } }
    public ArcherEffects archerEffects { get { return (ArcherEffects)UnitEffects; } }
    private ArcherSkeletonAnimation ArcherAnimator { get { return (ArcherSkeletonAnimation)BodyAnimator; } }

    public ArcherHeroController()
    {
        heroId = PlayerInfo.HeroId.Archer;
    }

    /// <summary>
    /// Where arrows leave the bow; the arrows pivot when the skeleton has no shot point.
    /// </summary>
    private Vector3 ShotPosition
    {
        get { return shotPoint ? shotPoint.transform.position : pivotArrowsAttacks.position; }
    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return UnityBone.BoneTranslator.BoneForArrowArcher.Contains(bone.Name);
    }

    protected override void Awake()
    {
        base.Awake();
        // Subscribed after base.Awake, so the casts of BodyAnimator here come after the base
        // class's own setup.
        ArcherAnimator.AnimEventOnSpecial2Start += AnimEventOnHeavyShotCharge;
        ArcherAnimator.AnimEventOnSpecial3Start += AnimEventOnBlinkStart;
        ArcherAnimator.AnimEventOnSpecial3 += AnimEventOnBlink;
    }

    protected override void Start()
    {
        base.Start();
        special1Cooldown = archerStats.TrapCooldown;
        special2Cooldown = archerStats.HeavyShotCooldown;
        special3Cooldown = archerStats.BlinkCooldown;
        shotPoint = BoneManager[ShotPointBoneName];
        // Activated only when BoneManager returned a bone.
        if (shotPoint)
            shotPoint.Activate(true);
    }

    /// <summary>
    /// An arrow reaches an enemy in front within ArrowDistance along x and the attack band along z.
    /// </summary>
    public override bool CanAttackTarget(BaseEnemyController enemy)
    {
        if (!base.CanAttackTarget(enemy))
            return false;

        var offset = enemy.Position - Position;
        // The x reach is inclusive and the z band strict, and the enemy must lie on the side the
        // archer faces. Example: ArrowDistance 8, attackDistanceZ 1, archer at x 2 facing right,
        // enemy at x 9 and z offset 0.5 gives 7 ≤ 8, 0.5 < 1, and offset.x > 0 is true, so it can
        // be hit.
        return Mathf.Abs(offset.x) <= archerStats.ArrowDistance && Mathf.Abs(offset.z) < attackDistanceZ && offset.x > 0 == turnedRight;
    }

    protected override void makeAttack()
    {
        var attack = Stats.StatValue(StatsDB.StatId.AttackPower);
        // The arrow's damage spans AttackPower to AttackPower plus AttackBonus. Its last argument,
        // the slot the heavy shot fills with its explosion radius, is 0 here.
        EffectsManager.PlayEffect(archerEffects.Arrow, ShotPosition,
            new LineShellEffect.LineShellEffectParams(this, turnedRight, archerStats.ArrowSpeed, nextAttackIsCritical,
                attack, attack + Stats.StatValue(StatsDB.StatId.AttackBonus), DamageAttackType.BaseAttack,
                1, 1f, archerStats.ArrowDistance, true, 0f));
        base.makeAttack();
    }

    protected override void makeComboFinishAttack()
    {
        // Only AttackPower is scaled by the rate; the bonus is added unscaled. For example, power
        // 100, rate 1.5, and bonus 20 give a span of 150 to 170.
        var attack = Stats.StatValue(StatsDB.StatId.AttackPower) * archerStats.ElectricArrowAttackRate;
        EffectsManager.PlayEffect(archerEffects.ElectricArrow, ShotPosition,
            new ArcherElectricArrowEffect.ArcherElectricArrowParametrs(this, turnedRight, archerStats.ArrowSpeed, nextAttackIsCritical,
                attack, attack + Stats.StatValue(StatsDB.StatId.AttackBonus), 1, 1f, archerStats.ArrowDistance, true, 0f,
                archerStats.LightningDamageRate, archerStats.LightningRadius, archerStats.SlowDownTime,
                archerStats.SlowDownSpeedPenalty, archerStats.SlowDownAttackPenalty));
        base.makeComboFinishAttack();
    }

    /// <summary>
    /// The trap is laid where the archer stands and waits for enemies.
    /// </summary>
    protected override void makeSpecial1()
    {
        // The damage is rolled once, when the trap is laid.
        var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower) * archerStats.TrapDamageFactor, Stats.StatValue(StatsDB.StatId.AttackBonus));
        EffectsManager.PlayEffect(archerEffects.Trap, Position,
            new ArcherTrap.ArcherTrapParams(this, archerStats.TrapDuration, archerStats.TrapRadius, damage, true));
        base.makeSpecial1();
    }

    protected override void makeSpecial2()
    {
        // The heavy shot's damage is rolled once, and that one value is passed as both minimum and
        // maximum, with no critical flag.
        var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower) * archerStats.HeavyShotAttackRate, Stats.StatValue(StatsDB.StatId.AttackBonus));
        EffectsManager.PlayEffect(archerEffects.HeavyShot, ShotPosition,
            new LineShellEffect.LineShellEffectParams(this, turnedRight, archerStats.HeavyShotSpeed, false, damage, damage,
                DamageAttackType.Special2Attack, 1, 1f, archerStats.HeavyShotDistance, true, archerStats.HeavyShotExplosionRadius));
        base.makeSpecial2();
    }

    /// <summary>
    /// The blink starts only when the navmesh has a point within BlinkDistance along the facing;
    /// the archer moves there on the blink event of the animation.
    /// </summary>
    public override void StartSpecial3()
    {
        if (IsImmobilized() || !IsSpecial3ReadyToUse())
            return;

        var blinkDistance = archerStats.BlinkDistance;
        NavMeshHit hit;
        // The search centre lies BlinkDistance ahead, and the search radius is BlinkDistance too.
        // With no navmesh there, nothing starts and base.StartSpecial3 is not called.
        if (NavMesh.SamplePosition(Position + currentDirection * blinkDistance, out hit, blinkDistance, navigator.areaMask))
        {
            blinkTargetPosition = hit.position;
            // The facing follows the blink direction, so the special and its effects turn the same
            // way.
            turnedRight = currentDirection.x > 0f;
            base.StartSpecial3();
        }
    }

    private void AnimEventOnHeavyShotCharge()
    {
        EffectsManager.PlayEffect(archerEffects.HeavyShotCharge, ShotPosition, new OneShotEffect.EffectParams(turnedRight));
    }

    private void AnimEventOnBlinkStart()
    {
        EffectsManager.PlayEffect(archerEffects.BlinkStart, Position, new OneShotEffect.EffectParams(turnedRight));
    }

    private void AnimEventOnBlink()
    {
        // The archer moves only on this animation event, not when the blink is started.
        Position = blinkTargetPosition;
        EffectsManager.PlayEffect(archerEffects.BlinkEnd, Position, new OneShotEffect.EffectParams(turnedRight));
    }

    protected override void AttachHenchmanAI()
    {
        gameObject.AddComponent<ArcherHenchmanAI>();
    }

    protected override void AttachPlayerInput()
    {
        // The input component follows the control mode chosen on the HUD.
        if (HUD.SelectedControllMode == GamepadController.ControllMode.Commandpad)
            gameObject.AddComponent<PlayerInputCommandpad>();
        else
            gameObject.AddComponent<PlayerInputJoystik>();
    }
}
