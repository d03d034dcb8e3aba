/// <summary>
/// Goblin stats read from the "GoblinIllusion" table, plus the illusion's LifeTime at the same
/// level.
/// </summary>
public class GoblinIllusionStats : GoblinStats
{
    public float LifeTime { get; private set; }

    public GoblinIllusionStats(int level) : base("GoblinIllusion", level)
    { }

    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();
        LifeTime = StatsRaw.GetValue("LifeTime", Level);
    }
}
