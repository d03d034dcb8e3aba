/// <summary>
/// Troll stats read under the TrollMiniboss unit name instead of Troll.
/// </summary>
public class TrollMinibossStats : TrollStats
{
    public TrollMinibossStats(int level) : base("TrollMiniboss", level)
    {
    }
}
