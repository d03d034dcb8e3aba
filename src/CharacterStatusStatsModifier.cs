/*
 * Keeps per-stat modifiers and merges them into the dictionary the container gathers, so that adds
 * sum and multipliers multiply across all statuses.
 */
using System.Collections.Generic;

/// <summary>
/// Status that changes stats while it lasts: each entry of modifiers adds to a stat, then
/// multiplies it.
/// </summary>
public class CharacterStatusStatsModifier : CharacterStatusBase
{
    protected readonly Dictionary<StatsDB.StatId, StatsDB.StatModifier> modifiers = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();

    public CharacterStatusStatsModifier(float timeToLive) : base(timeToLive)
    {
    }

    /// <summary>
    /// With add 10 and mul 1.5, the container turns a stat of 100 into (100 + 10) * 1.5 = 165.
    /// </summary>
    public CharacterStatusStatsModifier(float timeToLive, StatsDB.StatId stat, float add, float mul) : base(timeToLive)
    {
        modifiers.Add(stat, new StatsDB.StatModifier(add, mul));
    }

    public override void CollectStatModifiers(Dictionary<StatsDB.StatId, StatsDB.StatModifier> target)
    {
        foreach (var modifier in modifiers)
        {
            StatsDB.StatModifier summed;
            // When another status already has this stat, the two are combined rather than added as
            // a second entry.
            if (target.TryGetValue(modifier.Key, out summed))
            {
                summed.add += modifier.Value.add;
                summed.mul *= modifier.Value.mul;
            }
            else
            {
                target.Add(modifier.Key, new StatsDB.StatModifier(modifier.Value.add, modifier.Value.mul));
            }
        }
    }
}
