/// <summary>
/// Reads the boss's recovery heal delay and heal amount from the "GolemBoss" table. Both are set
/// once, in the constructor.
/// </summary>
public class GolemBossStats : EnemyStats
{
    public GolemBossStats(int level) : base("GolemBoss", level)
    {
        RecoveryHealTickDelay = StatsRaw.GetValue("RecoveryHealTickDelay", Level);
        RecoveryHealTickAmout = StatsRaw.GetValue("RecoveryHealTickAmout", Level);
    }

    public float RecoveryHealTickDelay { get; private set; }
    public float RecoveryHealTickAmout { get; private set; }
}
