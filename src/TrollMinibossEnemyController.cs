/// <summary>
/// A troll variant that reports itself as a mini boss, so hits and knockbacks cannot break its
/// power hit or net, and that uses its own stats.
/// </summary>
public class TrollMinibossEnemyController : TrollEnemyController
{
    protected override bool IsMiniBoss
    {
        get { return true; }
    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new TrollMinibossStats(level);
    }
}
