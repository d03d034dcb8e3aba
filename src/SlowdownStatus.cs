using UnityEngine;

/// <summary>
/// Multiplies move speed and attack speed by the given penalties (0.6 leaves 60%) for a time,
/// with the slowdown effect on the target. It belongs to the Slowdown group, which some skills
/// clear.
/// </summary>
public class SlowdownStatus : CharacterStatusStatsModifierWithEffect
{
    private const string StatusTag = "slowdown";

    public SlowdownStatus(Transform target, SlowdownStatusEffect effectPrefab, float timeToLive, float speedPenalty, float attackPenalty)
        : base(target, StatsDB.StatId.MoveSpeed, timeToLive, 0f, speedPenalty, effectPrefab,
               new LoopEffect.LoopEffectParametrs(), StatusTag, 1f / (speedPenalty * attackPenalty))
    {
        modifiers.Add(StatsDB.StatId.AttackSpeed, new StatsDB.StatModifier(0f, attackPenalty));
        Groups |= UnitStatusGroup.Slowdown;
    }

    protected override string IconName
    {
        get { return "debuff_slowdown"; }
    }
}
