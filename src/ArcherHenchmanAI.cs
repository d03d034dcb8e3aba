/*
 * Drives an archer henchman's positioning and skill choice. UpdateDesiredPosition lines the hero
 * up on z with its target while keeping its x. UpdateUseSkills tries the second special, a heavy
 * shot along x, before the third, a blink along x. OnDamageReceived records the time of the last
 * hit, and DesiredToBlink counts a recent hit as one source of danger. Both skill heuristics scan
 * GameLoader.Game.AllEnemies and set the hero's facing with SetDesiredDirection before returning
 * true.
 */
using UnityEngine;

public class ArcherHenchmanAI : BaseHenchmanAI
{
	/// <summary>
	/// Starts at float.MinValue, so the recent-attack test in DesiredToBlink is false until a hit
	/// is recorded.
	/// </summary>
	private float lastAttackedTime = float.MinValue;

	private ArcherHeroController Archer
	{
		get
		{
			return Hero as ArcherHeroController;
		}
	}

    public override void OnDamageReceived(float damage, BaseUnitController sender, BaseUnitController.DamageAttackType attackType)
    {
        lastAttackedTime = Time.timeSinceLevelLoad;
    }

	#region Desired Position

	private const float DesiredTargetOffsetZ = 0.5f;
	private const float DesiredTargetOffsetFactor = 0.9f;

	/// <summary>
	/// Keeps the hero's x and moves its z 90% of the way toward the target, but only when the z gap
	/// exceeds 0.5. For example, hero z 0 and enemy z 2 give a desired z of 1.8. With no valid
	/// target, DesiredPosition is left as it was.
	/// </summary>
	protected override void UpdateDesiredPosition()
	{
		if (IsValidTarget(TargetEnemy))
		{
			DesiredPosition = Hero.Position;
			var delta = TargetEnemy.Position - Hero.Position;

			//if the gap larger on Z
			if (Mathf.Abs(delta.z) > DesiredTargetOffsetZ)
			{
				DesiredPosition.z += (delta.z * DesiredTargetOffsetFactor);
			}
		}
	}

	#endregion Desired Position

	#region Skills usage

    private const float PowerShotMaxOffsetZ = 0.6f;
    private const float PowerShotMinDamageFactor = 0.8f;
    private const float BlinkAfterAttackMaxDelay = 0.5f;
    private const float BlinkAfterAttackMaxDistanceSq = 1.0f;
    private const float BlinkAfterAttackMinSafeDistanceSq = 4.0f;

	protected override bool UpdateUseSkills()
	{
		// Special2 is checked before special3, and each start returns at once, so at most one
		// skill starts per call.
		if (Hero.CanUseSkills())
		{
			if (Hero.IsSpecial2ReadyToUse())
			{
                // By operator precedence this reads as (avatar and button pressed) or heuristic.
                // The heuristic can therefore also fire for the player avatar, and the HUD is
                // queried only for the avatar.
                if (IsPlayerAvatar && HUD.GetSpecial2ButtonPressed() || DesiredToUseHeavyShoot())
				{
					Hero.StartSpecial2();
					return true;
				}
			}

            if (Hero.IsSpecial3ReadyToUse())
            {
                if (IsPlayerAvatar && HUD.GetSpecial3ButtonPressed() || DesiredToBlink())
                {
                    Hero.StartSpecial3();
                    return true;
                }
            }
		}

		return false;
	}

	private bool DesiredToUseHeavyShoot()
	{
		int leftCount = 0;
		int rightCount = 0;
		float leftHealth = 0.0f;
		float rightHealth = 0.0f;
		var archerPos = Hero.Position;

		float shootDist = Archer.archerStats.HeavyShotDistance;
		float shootZOffset = PowerShotMaxOffsetZ;
		foreach (var enemy in GameLoader.Game.AllEnemies)
		{
			if (enemy.IsDead() || enemy.isInvulnerable())
			{
				continue;
			}

			// Only living, vulnerable enemies within HeavyShotDistance along x and 0.6 along z are
			// counted. An enemy at exactly the archer's x falls on the left side.
			if (Mathf.Abs(enemy.Position.x - archerPos.x) > shootDist)
			{
				continue;
			}
			if (Mathf.Abs(enemy.Position.z - archerPos.z) > shootZOffset)
			{
				continue;
			}

			if (enemy.Position.x > archerPos.x)
			{
				++rightCount;
				rightHealth += enemy.Health;
			}
			else
			{
				++leftCount;
				leftHealth += enemy.Health;
			}
		}

		// The side with more enemies wins; a count tie goes to the higher summed health, and a
		// full tie picks left. For example, 2 enemies on the right with 150 HP against 2 on the
		// left with 100 HP aims right.
		bool isRight = (rightCount > leftCount) || 
			((rightCount == leftCount) && (rightHealth > leftHealth));

		int directedCount = isRight ? rightCount : leftCount;
		float directedHealth = isRight ? rightHealth : leftHealth;

		// The shot fires when the chosen side has three or more enemies, or when their total
		// health reaches 80% of one shot's damage. For example, attack rate 2 and attack power 50
		// give a threshold of 80 HP.
		float minConsumedHP = Archer.archerStats.HeavyShotAttackRate *
			Archer.archerStats.StatValue(StatsDB.StatId.AttackPower) * 
			PowerShotMinDamageFactor;

		if ((directedCount > 2) || (directedHealth >= minConsumedHP))
		{
			Hero.SetDesiredDirection(new Vector3(isRight ? 1 : -1, 0, 0));
			return true;
		}

		return false;
	}

    private bool DesiredToBlink()
    {
        // True when the last hit came within the past 0.5 seconds.
        bool beenAttacked = Time.timeSinceLevelLoad - BlinkAfterAttackMaxDelay < lastAttackedTime;
        int dangerCount = 0;

        if (beenAttacked)
        {
            ++dangerCount;
        }

        // Each enemy within 1 unit (squared distance 1) adds one danger, and the scan stops once
        // two are reached. A blink needs at least two, with a recent hit counting as one.
        foreach (var enemy in GameLoader.Game.AllEnemies)
        {
            var vecToHero = enemy.Position - Hero.Position;
            if (vecToHero.sqrMagnitude <= BlinkAfterAttackMaxDistanceSq)
            {
                ++dangerCount;
                if (dangerCount >= 2)
                {
                    break;
                }
            }
        }

        if (dangerCount < 2)
        {
            return false;
        }

        float blinkRange = Archer.archerStats.BlinkDistance;
        var blinkOffset = new Vector3(blinkRange, 0, 0);

        var leftHeroPos = Hero.Position;
        var rightHeroPos = Hero.Position;

        NavMeshHit getPositionHit;
        // Each candidate is searched for on the NavMesh within half the blink range of the point
        // one blink range away along x. A failed search leaves that candidate at the hero's own
        // position.
        bool hasLeftPos = NavMesh.SamplePosition(Hero.Position + blinkOffset, out getPositionHit, blinkRange / 2, Hero.GetWalkableMask());
        if (hasLeftPos)
        {
            leftHeroPos = getPositionHit.position;
        }
        bool hasRightPos = NavMesh.SamplePosition(Hero.Position - blinkOffset, out getPositionHit, blinkRange / 2, Hero.GetWalkableMask());
        if (hasRightPos)
        {
            rightHeroPos = getPositionHit.position;
        }

        if (hasRightPos || hasLeftPos)
        {
            float leftThreat = 0.0f;
            float rightThreat = 0.0f;
            // Enemies within 2 units (squared distance 4) of a candidate add 1/distSq to its
            // threat, so closer enemies weigh more. Squared distance 1 adds 1, 0.25 adds 4, and
            // anything below 0.001 adds a capped 1000.
            foreach (var enemy in GameLoader.Game.AllEnemies)
            {
                float distSq = (enemy.Position - leftHeroPos).sqrMagnitude;
                if (distSq <= BlinkAfterAttackMinSafeDistanceSq)
                {
                    leftThreat += distSq > 0.001f ? 1.0f / distSq : 1000.0f;
                }
                distSq = (enemy.Position - rightHeroPos).sqrMagnitude;
                if (distSq <= BlinkAfterAttackMinSafeDistanceSq)
                {
                    rightThreat += distSq > 0.001f ? 1.0f / distSq : 1000.0f;
                }
            }

            bool toLeft = leftThreat < rightThreat;

            // A blink happens only if the lower-threat candidate was found, and a tie counts as
            // not toLeft. The direction is +x when leftThreat is greater and -x otherwise.
            if ((toLeft && hasLeftPos) || (!toLeft && hasRightPos))
            {
                Hero.SetDesiredDirection(new Vector3(leftThreat > rightThreat ? 1 : -1, 0, 0));
                return true;
            }
        }

        return false;
    }

    #endregion Skills usage
}
