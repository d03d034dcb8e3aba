/*
 * Drives a Viking hero that is not under direct control, or that is the player avatar and reads
 * its HUD buttons. It keeps the hero just inside attack reach of its target and picks which
 * special skill to start on each update. UpdateUseSkills tries the four use methods in a fixed
 * priority and stops at the first that starts a skill, so at most one skill begins per call. Each
 * use method first takes a HUD button press when this hero is the player avatar. Otherwise it
 * applies its own enemy-count or distance test and then calls the matching Start method on the
 * hero.
 */
using System;
using UnityEngine;

public class VikingHenchmanAI : BaseHenchmanAI
{
    private const float DesiredTargetOffsetFactor = 0.8f;
    private const float UseJuggerMinEnemyDistanceSq = 3f * 3f;
    private const int UseJuggerMinEnemiesCount = 2;
    private const float UseSwordOfVegancyMaxDistanceFactor = 0.8f;
    private const int UseSwordOfVegancyMinEnemies = 2;
    private const float UseDashMinDistanceToTarget = 3f;
    private const int UseExMinEnemiesCount = 4;
    private const float UseExMinEnemyDistanceSq = 5f * 5f;

    protected override void UpdateDesiredPosition()
    {
        // With no valid target, DesiredPosition keeps its previous value.
        if (IsValidTarget(TargetEnemy))
        {
            // The unit direction from hero to target is scaled per axis by 0.8 of attackDistanceX
            // and attackDistanceZ, with height dropped, and is subtracted from the target. For
            // example, a target straight to the right with attackDistanceX 2 gives a spot 1.6
            // units left of it.
            var offset = TargetEnemy.Position - Hero.Position;
            offset.Normalize();
            offset = new Vector3(offset.x * DesiredTargetOffsetFactor * Hero.attackDistanceX, 0, offset.z * DesiredTargetOffsetFactor * Hero.attackDistanceZ);
            DesiredPosition = TargetEnemy.Position - offset;
        }
    }

    /// <summary>
    /// The priority is Special1, Special2, Special3, then Ex. If CanUseSkills is false, nothing is
    /// tried and false is returned.
    /// </summary>
    protected override bool UpdateUseSkills()
    {
        if (Hero.CanUseSkills())
        {
            if (Hero.IsSpecial1ReadyToUse())
            {
                if (useSwordOfVegancyIfDesired())
                {
                    return true;
                }
            }

            if (Hero.IsSpecial2ReadyToUse())
            {
                if (useJaggernautIfDesired())
                {
                    return true;
                }
            }

            // Dash is not even considered while immobilized; StartSpecial3 also returns early in
            // that case.
            if (Hero.IsSpecial3ReadyToUse() && !Hero.IsImmobilized())
            {
                if (useDashIfDesired())
                {
                    return true;
                }
            }

            if (Hero.IsSpecialExReadyToUse())
            {
                if (useExIfDesired())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Level is a 1-based index into DamageWavesRadius. Level 0, or a level above the array length,
    /// returns 0, which reduces the search below to the hero's own point.
    /// </summary>
    private float GetSoVRadius()
    {
        var viking = (VikingHeroController)Hero;
        var level = viking.vikingStats.SwordOfVengeanceLevel;
        if (level > 0 && level <= viking.VikingEffects.SwordOfVengeance.DamageWavesRadius.Length)
        {
            return viking.VikingEffects.SwordOfVengeance.DamageWavesRadius[level - 1];
        }
        return 0;
    }

    private bool useSwordOfVegancyIfDesired()
    {
        var special1PressedByUser = IsPlayerAvatar && HUD.GetSpecial1ButtonPressed();
        // The value is squared so it can be compared with sqrMagnitude without a square root. For
        // example, a radius of 5 gives (5 * 0.8)^2 = 16.
        var maxDist = Mathf.Pow(GetSoVRadius() * UseSwordOfVegancyMaxDistanceFactor, 2);
        if (!special1PressedByUser)
        {
            int leftCount = 0, rightCount = 0;
            foreach (var enemy in GameLoader.Game.AllEnemies)
            {
                if (IsValidTarget(enemy) && !enemy.isInvulnerable())
                {
                    var offset = enemy.Position - Hero.Position;
                    if (offset.sqrMagnitude <= maxDist)
                    {
                        // An enemy at exactly the hero's x is counted on the left.
                        if (offset.x > 0) rightCount++;
                        else leftCount++;
                    }
                }
            }
            special1PressedByUser = (rightCount + leftCount) >= UseSwordOfVegancyMinEnemies;
            // The hero faces the side with more enemies in range. A tie, including zero on both
            // sides, picks left (-1). The direction is set even when too few enemies are found to
            // fire.
            Hero.SetDesiredDirection(new Vector3(rightCount > leftCount ? 1 : -1, 0, 0));
        }
        if (special1PressedByUser)
        {
            Hero.StartSpecial1();
        }
        return special1PressedByUser;
    }

    private bool useJaggernautIfDesired()
    {
        var special2PressedByUser = IsPlayerAvatar && HUD.GetSpecial2ButtonPressed();
        if (!special2PressedByUser)
        {
            int count = 0;
            foreach (var enemy in GameLoader.Game.AllEnemies)
            {
                // This counts any living enemy that is not invulnerable and lies strictly within 3
                // units, not only those that pass IsValidTarget.
                if (!enemy.IsDead() && !enemy.isInvulnerable())
                {
                    var offset = enemy.Position - Hero.Position;
                    if (offset.sqrMagnitude < UseJuggerMinEnemyDistanceSq)
                        ++count;
                }
            }
            special2PressedByUser = count >= UseJuggerMinEnemiesCount;
        }

        if (special2PressedByUser)
        {
            Hero.StartSpecial2();
        }
        return special2PressedByUser;
    }

    private bool useDashIfDesired()
    {
        var special3PressedByUser = IsPlayerAvatar && HUD.GetSpecial3ButtonPressed();
        if (!special3PressedByUser && IsValidTarget(TargetEnemy))
        {
            var offset = TargetEnemy.Position - Hero.Position;
            var dSq = offset.sqrMagnitude;
            // The AI dashes only at targets 3 or more units away. The raw, unnormalized offset is
            // handed over as the desired direction.
            if (dSq >= UseDashMinDistanceToTarget * UseDashMinDistanceToTarget)
            {
                Hero.SetDesiredDirection(offset);
                special3PressedByUser = true;
            }
        }

        if (special3PressedByUser)
        {
            Hero.StartSpecial3();
        }
        return special3PressedByUser;
    }

    private bool useExIfDesired()
    {
        // Ex starts only on a player button press; the AI never triggers it by itself.
        var specialExPressedByUser = IsPlayerAvatar && HUD.GetSpecialExButtonPressed();
        if (specialExPressedByUser)
        {
            Hero.StartSpecialEx();
        }
        return specialExPressedByUser;
    }
}
