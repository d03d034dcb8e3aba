/// <summary>
/// A golem that marks itself as a miniboss and uses GolemMinibossStats.
/// </summary>
public class GolemMinibossEnemyController : GolemEnemyController
{
    protected override bool IsMiniBoss
    {
        get
        {
            return true;
        }
    }
    protected override UnitStats CreateUnitStats(int level)
    {
        return new GolemMinibossStats(level);
    }
}
