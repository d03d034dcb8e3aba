/*
 * Ranged enemy that picks among four specials in a fixed order. The order is: heal the most hurt
 * nearby ally, lay a frost trap at its target, summon one heal totem, or put an invulnerable
 * bubble on an ally, falling back to base behavior. A cast only turns, stops moving, starts an
 * animation and resets the cooldown; the matching animation event applies the effect later. Heal
 * and bubble both read NextBuffTarget, which is set when the cast starts. After enough
 * uninterrupted attacks, one bullet is replaced by an armor-decreasing one. The totem and the
 * pending frost trap are tracked so they can be cleared on death, interruption or completion.
 */
using Gameplay.Scripts.EffectManager;
using Gameplay.Scripts.Enemies;
using UnityBone;
using UnityEngine;

public class ShamanEnemyController : BasicRangeController
{
    /// <summary>
    /// Search radius around the shaman for a NavMesh point to place the heal totem on.
    /// </summary>
    const float SpawnHealTotemMaxDistance = 5.0f;
    const float trapHitDistance = 1f;
    /// <summary>
    /// Compared against squared distance, so heals reach allies whose squared distance is under 64.
    /// </summary>
    const float MaxHealDistance = 8f;
    public const string TotemEnemyId = "Totem";

	/// <summary>
	/// Clamped at zero, while the other cooldowns may end slightly negative; every cooldown counts
	/// as ready once below float.Epsilon.
	/// </summary>
	float FrostTrapCooldown;
	ShamanFrostTrapEffect frostTrapEffect;
	Bone bulletStartBone;

    float healTotemCooldown;
    int currentAttackCounter;
    float HealEnemyCooldown;
    float InvulnerableBubbleCooldown;
    /// <summary>
    /// Set when a heal or bubble cast starts and read when its animation event fires; whatever it
    /// holds at that moment gets the buff.
    /// </summary>
    BaseEnemyController NextBuffTarget;

    private ShamanStats ShamanStats { get { return (ShamanStats) Stats; } }
    public ShamanEffects ShamanEffects { get { return (ShamanEffects)UnitEffects; } }
    public ShamanSoundList ShamanSoundList { get { return (ShamanSoundList)Sounds; } }

    protected override void Start()
    {
        base.Start();
        // Bullets start from this bone's position.
        bulletStartBone = BoneManager["stick03"];
        bulletStartBone.Activate(true);
        // Cooldowns start full, so heal, totem and bubble wait one full cooldown after spawn,
        // while the frost trap starts ready.
        healTotemCooldown = ShamanStats.HealTotemCooldown;
        HealEnemyCooldown = ShamanStats.HealEnemyCooldown;
        InvulnerableBubbleCooldown = ShamanStats.InvulnerableBubbleCooldown;
    }

	/// <summary>
	/// The casts below assume BodyAnimator is the shaman skeleton animation; each animation event
	/// applies one special's effect.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		((ShamanSkeletonAnimation) BodyAnimator).AnimEventOnSpecial1 += AnimEventOnSpecial1;
		((ShamanSkeletonAnimation) BodyAnimator).AnimEventOnSpecial2 += AnimEventOnSpecial2;
        ((ShamanSkeletonAnimation)BodyAnimator).AnimEventOnSpecial3 += AnimEventOnSpecial3;
    }

	protected override UnitStats CreateUnitStats(int level)
	{
        return new ShamanStats(level);
	}

	protected override bool InterruptByHit()
	{
		// An interrupting hit cancels a frost trap that has not finished yet.
		if (frostTrapEffect)
		{
			frostTrapEffect.Abort();
			frostTrapEffect = null;
		}
		return true;
	}

	protected override void UpdateCooldowns()
	{
		FrostTrapCooldown = Mathf.Clamp(FrostTrapCooldown - Time.deltaTime, 0, float.MaxValue);
        if (healTotemCooldown > 0)
        {
            healTotemCooldown -= Time.deltaTime;
        }

        if (HealEnemyCooldown > 0f)
        {
            HealEnemyCooldown -= Time.deltaTime;
        }

        if (InvulnerableBubbleCooldown > 0f)
        {
            InvulnerableBubbleCooldown -= Time.deltaTime;
        }
        // Dropping a dead totem reference lets SpawnHealTotem run again once its cooldown is over.
        if (HealTotemUnit != null && HealTotemUnit.IsDead())
        {
            HealTotemUnit = null;
        }
		base.UpdateCooldowns();
	}

	#region Heal logic
    /// <summary>
    /// Picks the living enemy within MaxHealDistance with the lowest health fraction, among those
    /// below the fraction threshold or missing more than the absolute amount. E.g. with factor 0.5
    /// and amount 100, an enemy at 300/1000 qualifies at 0.3. One at 850/1000 qualifies at 0.85
    /// because it is missing 150, while 950/1000 does not qualify, so 300/1000 wins.
    /// </summary>
    public bool FindEnemyToHeal()
    {
        NextBuffTarget = null;
        var minCurrentHealth = 0f;
        foreach(var enemy in GameLoader.Game.AllEnemies)
        {
            if(enemy)
            {
                if (!enemy.IsDead())
                {
                    if (enemy.Health < enemy.MaxHealth * ShamanStats.HealEnemyMinTargetHealthFactor ||
                        enemy.Health < enemy.MaxHealth - ShamanStats.HealEnemyMinTargetHealthAbs)
                    {
                        if ((enemy.Position - Position).sqrMagnitude < MaxHealDistance*MaxHealDistance)
                        {
                            var curHealth = enemy.Health/enemy.MaxHealth;
                            if (NextBuffTarget == null || curHealth < minCurrentHealth)
                            {
                                minCurrentHealth = curHealth;
                                NextBuffTarget = enemy;
                            }
                        }
                    }
                }
            }
        }
        return NextBuffTarget != null;
    }

    /// <summary>
    /// Tries the specials in a fixed order and returns at the first that starts: heal, frost trap,
    /// totem, bubble, then base.
    /// </summary>
    protected override bool StartSpecialIfNeed() {
        if (ShamanStats.HealEnemyEnabled && HealEnemyCooldown < float.Epsilon)
        {
            if (FindEnemyToHeal())
            {
                if (Target != this)
                {
                    UpdateTargetDirection(NextBuffTarget.Position - Position);
                }
                CancelMovement();

                BodyAnimator.Special2();
                PlaySoundEffect(ShamanSoundList.Heal);
                HealEnemyCooldown = ShamanStats.HealEnemyCooldown;
                return true;
            }
        }
        if (ShamanStats.Special1Enabled)
        {
            if (FrostTrapCooldown < float.Epsilon)
            {
                var directionToTarget = Target.Position - Position;
                var sqrDistance = directionToTarget.sqrMagnitude;
                // The target must lie inside a ring, compared squared: with min 3 and max 10, a
                // target 5 away gives 25, which is between 9 and 100.
                if (sqrDistance >= ShamanStats.Special1MinDistance *ShamanStats.Special1MinDistance
                    && sqrDistance <= ShamanStats.Special1MaxDistance * ShamanStats.Special1MaxDistance)
                {
                    UpdateTargetDirection(directionToTarget);
                    CancelMovement();

                    BodyAnimator.Special1();
                    PlaySoundEffect(ShamanSoundList.FrostTrap);
                    FrostTrapCooldown = ShamanStats.Special1DelaySeconds;
                    return true;
                }
            }
        }
        if (ShamanStats.HealTotemEnabled) {
            if (healTotemCooldown < float.Epsilon)
            {
                // Only one totem exists at a time.
                if (!HealTotemUnit)
                {
                    SpawnHealTotem();
                    return true;
                }
            }
        }
        
        if (CastInvulnerableIfNeeded())
        {
            return true;
        }

        return base.StartSpecialIfNeed();
    }
    protected override bool CheckBoneForAttachArrow(Bone bone)
    {
        return BoneTranslator.BoneForArrowShaman.Contains(bone.Name);
    }
    #endregion

    #region Special 2
    protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
    {
        if (damage > 0)
        {
            // Any positive damage restarts the count, so the armor-break bullet needs an unbroken
            // run of attacks.
            currentAttackCounter = 0;
        }
        base.onDamageReceived(damage, sender, attackType);
    }

    protected override void onStunned(bool stunned)
    {
        if (stunned)
        {
            // Being stunned also restarts the count.
            currentAttackCounter = 0;
        }
        base.onStunned(stunned);
    }

    /// <summary>
    /// With a count of 3, the first two attacks are normal and the third fires the special bullet
    /// instead, then counting restarts. A count of zero or less means normal attacks only.
    /// </summary>
    protected override void MakeAttack(bool isCritical)
    {
        if (ShamanStats.Special2CountToAttack > 0)
        {
            currentAttackCounter++;
            if (currentAttackCounter >= ShamanStats.Special2CountToAttack)
            {
                currentAttackCounter = 0;
                SpawnSpecialBullet(isCritical);
                return;
            }
        }
        base.MakeAttack(isCritical);
    }

    protected override void spawnBullet(bool isCritical)
    {
        // Rolls damage from attack power and attack bonus; the same rolled value is passed for
        // both damage arguments.
        var attackValue = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));

        EffectsManager.PlayEffect(ShamanEffects.Bullet, bulletStartBone.transform.position,
                new ShamanBullet.ShamanBulletEffectParametrs(this, Target.Position, AttackBulletSpeed, attackValue, attackValue, 20f, 0f));
    }

    protected void SpawnSpecialBullet(bool isCritical)
    {
        var attackValue = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));

        // Same launch as a normal bullet, plus the armor factor and how long it lasts.
        EffectsManager.PlayEffect(ShamanEffects.ArmoreDecreaseBullet, bulletStartBone.transform.position,
            new ShamanBulletDefenceDecreaser.ShamanBulletDefenceDecreaserParms(this, Target.Position, AttackBulletSpeed, attackValue, attackValue, 20f, 0, 
                ShamanStats.Special2Duration, ShamanStats.Special2ArmorFactor));
    }
    #endregion

    #region Heal Totem
    void OnHealTotemDead(BaseEnemyController totem)
    {
        HealTotemUnit = null;
    }

    bool GetHealTotemSpawnPosition(out Vector3 spawnPosition)
    {
        NavMeshHit nmHit;
        // Takes the nearest NavMesh point within SpawnHealTotemMaxDistance on the current room's
        // layer; the result tells whether one was found.
        NavMesh.SamplePosition(Position, out nmHit, SpawnHealTotemMaxDistance, GameLoader.Game.CurrentRoom.RoomLayer);

        if (nmHit.hit)
        {
            spawnPosition = nmHit.position;
            return true;
        }
        else
        {
            spawnPosition = Vector3.zero;
            return false;
        }
    }

    TotemEnemyController HealTotemUnit;
    void SpawnHealTotem()
    {
        // Makes sure the totem prefab is loaded before the spawner uses it.
        GameLoader.Instance.LoadEnemyPrefab(TotemEnemyId);

        var enemy = new MissionsDB.PackMember()
        {
            EnemyId = TotemEnemyId,
            Level = ShamanStats.HealTotemLevel,
            SpawnDelaySeconds = 0
        };

        Vector3 spawnPostion;
        if (GetHealTotemSpawnPosition(out spawnPostion))
        {
            var totem = GameLoader.Game.EnemySpawner.SpawnEnemy(enemy, null, spawnPostion);
            if (totem)
            {
                // The summoned totem is excluded from rewards.
                totem.ExcludedFromRewards = true;
                HealTotemUnit = totem as TotemEnemyController;
                // Clears HealTotemUnit when the totem dies, alongside the dead check in
                // UpdateCooldowns.
                HealTotemUnit.OnUnitDieHandler += OnHealTotemDead;
            }
            // Reset only when a spawn point was found; otherwise the cooldown stays ready and the
            // next check tries again.
            healTotemCooldown = ShamanStats.HealTotemCooldown;
        }
    }
    #endregion

    #region Frost Trap
    /// <summary>
    /// Clearing the reference keeps a later hit from aborting a trap that already finished.
    /// </summary>
    public void OnFrostTrapEffectDone()
    {
        frostTrapEffect = null;
    }
    
    void AnimEventOnSpecial1()
    {
        if (Target)
        {
            BabbleController.Say(Gameplay.Scripts.Bubbles.CharacterBabble.Emotion1);
            // The trap lands where the target stands when the animation event fires, not where it
            // stood at cast start; the speed penalty fills both penalty arguments.
            frostTrapEffect =
                EffectsManager.PlayEffect(ShamanEffects.FrostTrap, Target.Position,
                    new ShamanFrostTrapEffect.ShamanEffectParams(this, ShamanStats.Special1Radius, ShamanStats.Special1TimeToExplode, ShamanStats.Special1StatusTime, ShamanStats.Special1SpeedPenalty, ShamanStats.Special1SpeedPenalty)) as ShamanFrostTrapEffect;
        }
    }

    void AnimEventOnSpecial2()
    {
        // The target may have died during the animation, so it is checked again here.
        if (NextBuffTarget && !NextBuffTarget.IsDead())
        {
            NextBuffTarget.Healing(ShamanStats.HealEnemyAmount);
        }
    }
    #endregion

    public override void onDie()
    {
        if (HealTotemUnit)
        {
            // Unsubscribing first keeps the totem's own death from calling back into this shaman;
            // the totem then dies along with it.
            HealTotemUnit.OnUnitDieHandler -= OnHealTotemDead;
            HealTotemUnit.onDie();
            HealTotemUnit = null;
        }
        base.onDie();
    }

    #region Invulnerable bubble

    /// <summary>
    /// The cooldown resets only when a bubble target exists.
    /// </summary>
    bool CastInvulnerableIfNeeded()
    {
        if (ShamanStats.InvulnerableBubbleEnabled && InvulnerableBubbleCooldown < float.Epsilon)
        {
            NextBuffTarget = GetTargetForInvulnerableBuff();
            if (NextBuffTarget != null)
            {
                InvulnerableBubbleCooldown = ShamanStats.InvulnerableBubbleCooldown;
                UpdateTargetDirection(NextBuffTarget.Position - Position);
                CancelMovement();

                BodyAnimator.Special3();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks, at any distance, the living enemy with the largest max health among those under the
    /// health factor. E.g. with factor 0.3, 200/1000 beats 50/400, while 400/1000 is skipped.
    /// </summary>
    BaseEnemyController GetTargetForInvulnerableBuff()
    {
        BaseEnemyController target = null;
        float maxHealth = 0;
        foreach (var e in GameLoader.Game.AllEnemies)
        {
            var health = e.MaxHealth;
            if (!e.IsDead() && e.Health < ShamanStats.InvulnerableBubbleMaxHealthFactor * health)
            {
                if (target == null || maxHealth < health)
                {
                    target = e;
                    maxHealth = health;
                }
            }
        }
        return target;
    }

    void AnimEventOnSpecial3()
    {
        if (NextBuffTarget && !NextBuffTarget.IsDead())
        {
            // The status lasts InvulnerableBubbleDuration.
            NextBuffTarget.StatusesContainer.AttachStatus(new InvulnerableStatus(ShamanStats.InvulnerableBubbleDuration));
        }
    }
    #endregion
}
