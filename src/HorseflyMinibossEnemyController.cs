/// <summary>
/// Miniboss horsefly: IsMiniBoss means hits and knockback never break its abilities, and it loads
/// miniboss stats.
/// </summary>
public class HorseflyMinibossEnemyController : HorseflyEnemyController {

    protected override bool IsMiniBoss { get { return true; } }
    protected override UnitStats CreateUnitStats(int level) {
        return new HorseflyMinibossStats(level);
    }

}
