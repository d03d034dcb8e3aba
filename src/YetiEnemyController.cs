/*
 * Melee enemy that tries a rage cast, then a total-rush cast, then base specials. Each is gated by
 * its own cooldown and by how many other enemies stand nearby. A cast only starts an animation and
 * sets the cooldown; animation events then apply rage to every living enemy and total rush to each
 * enemy within its radius. Its base-attack hits may also attach an armor-decrease status, and
 * while IsInRush is set, hits do not interrupt it.
 */
using System;
using UnityBone;
using UnityEngine;
using UnityEngine.Serialization;

public class YetiEnemyController : BasicMeleeController
{
	YetiSkeletonAnimation yetiAnimator { get { return (YetiSkeletonAnimation) BodyAnimator; } }

	float RageDelaySeconds;

	float TotalRushDelaySeconds;
	public bool IsInRush;
	public Bone Special2AttackPivot;

    public YetiStats yetiStats { get { return (YetiStats) Stats; } }
	YetiEffects YetiEffects { get { return (YetiEffects)UnitEffects; } }
	protected YetiSoundsList YetiSounds { get { return (YetiSoundsList)Sounds; } }

    public override Vector3 GetStunEffectPosition()
    {
        return new Vector3(0, 2.46f, 0);
    }

    protected override UnitStats CreateUnitStats(int level)
	{
		return new YetiStats(level);
	}

	protected override void Awake()
	{
		base.Awake();
		yetiAnimator.AnimEventOnSpecial1 += AnimEventOnSpecial1;
		yetiAnimator.TotalRushStart += TotalRushStart;
	}

	protected override void MakeAttack(bool isCritical)
	{
        base.MakeAttack(isCritical);
	}

	protected override void onDamageDealed(BaseUnitController target, float damageDealed, bool crit, DamageAttackType attackType)
	{
		base.onDamageDealed(target, damageDealed, crit, attackType);

        // Needs a living target, positive damage, the BaseAttack flag and a successful roll, e.g.
        // a chance of 0.3 succeeds when Random.value is under 0.3.
        if (target && !target.IsDead() && damageDealed > 0
            && (attackType & DamageAttackType.BaseAttack) != DamageAttackType.None
            && yetiStats.DecreaseArmorChance > 0.0f)
		{
			if (UnityEngine.Random.value < yetiStats.DecreaseArmorChance)
			{
				target.StatusesContainer.AttachStatus(new ArmorDecreaseStatus(
					target.GetPivotForStatusEffect(), YetiEffects.ArmorDecreaseEffect, yetiStats.DecreaseArmorDuration, yetiStats.DecreaseArmorPenalty));
			}
		}
	}

	protected override bool CheckBoneForAttachArrow(Bone bone)
	{
        return BoneTranslator.BoneForArrowYeti.Contains(bone.Name);
	}

	protected override bool InterruptByHit()
	{
		// Short-circuits, so during a rush the base check is not called at all.
		return !IsInRush && base.InterruptByHit();
	}

	protected override void UpdateCooldowns()
	{
		base.UpdateCooldowns();
		// Counts down only while positive and may end slightly below zero; readiness checks use <
		// float.Epsilon.
		if (RageDelaySeconds > 0)
		{
			RageDelaySeconds -= Time.deltaTime;			
		}

        if (TotalRushDelaySeconds > 0)
		{
			TotalRushDelaySeconds -= Time.deltaTime;
		}
	}

	protected override bool StartSpecialIfNeed()
	{
		if (UseRageIfNeeded())
		{
			return true;
		}

		if (UseTotalRushIfNeeded())
		{
			return true;
		}

		return base.StartSpecialIfNeed();
	}

	/// <summary>
	/// Counts enemies other than itself within distance, inclusive, and stops once minEnemies is
	/// reached. E.g. with radius 5 and minimum 2, others at 3, 4 and 9 units return true on the
	/// second.
	/// </summary>
	bool CheckNearbyEnemies(float distance, int minEnemies)
	{
		var distSqr = distance * distance;
		var enemiesCount = 0;
		foreach (var enemy in GameLoader.Game.AllEnemies)
		{
            if (enemy == this) {
                continue;
            }
		    var dist = enemy.Position - Position;
		    if (dist.sqrMagnitude <= distSqr)
		    {
		        enemiesCount++;
		        if (enemiesCount >= minEnemies)
		        {
		            return true;
		        }
		    }
		}
		return false;
	}

	bool UseRageIfNeeded()
	{
		// Also requires a valid current target; the rage itself lands later, in
		// AnimEventOnSpecial1.
		if (RageDelaySeconds < float.Epsilon && yetiStats.RageEnabled && IsValidTarget(Target)
			&& CheckNearbyEnemies(yetiStats.RageMaxRadius, yetiStats.RageMinEnemies))
		{
			CancelMovement();

			yetiAnimator.Special1();
			PlaySoundEffect(((EnemyCastersSoundsList)Sounds).Cast);
			RageDelaySeconds = yetiStats.RageDelaySeconds;
			return true;
		}
		return false;
	}

	void AnimEventOnSpecial1()
	{
		// Reaches every living enemy, with no distance check.
		foreach (var enemy in GameLoader.Game.AllEnemies)
		{
		    if (enemy && !enemy.IsDead())
		    {
                enemy.StatusesContainer.AttachStatus(new YetiRageStatus(yetiStats.RageStatusTime, 
                    yetiStats.RageStatusCritChanceBonus, yetiStats.RageStatusCritRateBonus, YetiEffects.RageStatus));
            }
		}
	}

	bool UseTotalRushIfNeeded()
	{
		// Unlike rage, this needs no valid target.
		if (yetiStats.TotalRushEnabled &&
			TotalRushDelaySeconds < float.Epsilon &&
			CheckNearbyEnemies(yetiStats.TotalRushRadius, yetiStats.TotalRushMinEnemies))
		{
			CancelMovement();

			yetiAnimator.Special3();
			PlaySoundEffect(((EnemyCastersSoundsList)Sounds).Cast);
			TotalRushDelaySeconds = yetiStats.TotalRushCooldown;
			return true;
		}
		return false;
	}
	
	void TotalRushStart(object sender, EventArgs e)
	{
		foreach (var enemy in GameLoader.Game.AllEnemies)
		{
            // Inclusive straight-line radius; each enemy in range gets its own move-speed status
            // with the rush factor.
            if (Vector3.Distance(enemy.Position, Position) <= yetiStats.TotalRushRadius)
			{
				enemy.StatusesContainer.AttachStatus(new CharacterStatusStatsModifierWithEffect(enemy.transform, StatsDB.StatId.MoveSpeed, 
                    yetiStats.TotalRushDuration, 0, yetiStats.TotalRushSpeedFactor, YetiEffects.TotalRushStatus, new LoopEffect.LoopEffectParametrs(),"YetiTotalRush", yetiStats.TotalRushSpeedFactor));
			}
		}
	}
}
