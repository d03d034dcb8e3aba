/// <summary>
/// Stats of an enemy that shoots its regular attack.
/// </summary>
public class RangedEnemyStats : EnemyStats
{
    public float AttackBulletSpeed { get; private set; }

    protected RangedEnemyStats(string unitName, int level) : base(unitName, level)
    { }

    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();

        AttackBulletSpeed = StatsRaw.GetValue("AttackBulletSpeed", Level);
    }
}
