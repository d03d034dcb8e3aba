/// <summary>
/// Goblin stats that differ only by reading the "GoblinMiniboss" table.
/// </summary>
public class GoblinMinibossStats : GoblinStats
{
    public GoblinMinibossStats(int level) : base("GoblinMiniboss", level)
    {
    }
}
