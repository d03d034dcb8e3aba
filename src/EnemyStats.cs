/// <summary>
/// Stats of an enemy at a fixed level, read from "Stats/&lt;unitName&gt;StatsRaw". Subclasses add their own
/// values in updateStatsInternal, which runs after Level is set.
/// </summary>
public class EnemyStats : UnitStats
{
    /// <summary>
    /// Reach of the regular attack, compared with the distance to the target.
    /// </summary>
    public float AttackDistance { get; private set; }
    /// <summary>
    /// Seconds from the start of one regular attack to the earliest start of the next.
    /// </summary>
    public float AttackDelay { get; private set; }

    protected EnemyStats(string unitName, int level) : base(unitName)
    {
        Level = level;
        UpdateStats();
    }

    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();

        AttackDistance = StatsRaw.GetValue("AttackDistance", Level);
        AttackDelay = StatsRaw.GetValue("AttackDelay", Level);
    }
}
