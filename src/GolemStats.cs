/// <summary>
/// Holds the golem's Special1 settings: whether the defence aura is on, its radius and its Defence
/// multiplier. They are read from the table for this unit name at Level after the base enemy stats
/// are refreshed.
/// </summary>
public class GolemStats : EnemyStats
{
    public bool Special1Enabled { get; private set; }
    public float Special1Radius { get; private set; }
    public float Special1DefenceFactor { get; private set; }

    public GolemStats(int level) : base("Golem", level)
    { }

    protected GolemStats(string unitName, int level) : base(unitName, level)
    { }

    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();

        // Any nonzero table value turns the aura on.
        Special1Enabled = StatsRaw.GetValue("Special1Enabled", Level) != 0f;
        Special1Radius = StatsRaw.GetValue("Special1Radius", Level);
        Special1DefenceFactor = StatsRaw.GetValue("Special1DefenceFactor", Level);
    }
}
