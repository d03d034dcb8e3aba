/// <summary>
/// Goblin variant reported as a mini boss and built on miniboss stats; all other behaviour is
/// inherited.
/// </summary>
public class GoblinMinibossEnemyController : GoblinEnemyController
{
    public GoblinMinibossEnemyController()
    {

    }

    protected override bool IsMiniBoss { get { return true; } }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new GoblinMinibossStats(level);
    }
}
