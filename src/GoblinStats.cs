/// <summary>
/// Holds the level-dependent tuning for the goblin's four abilities: blink, powershot, illusion and
/// poisoned rage. Every value is read from the stats table for this unit name at the current Level.
/// The values are set in updateStatsInternal after the base ranged-enemy values have been
/// refreshed. The protected constructor lets the illusion and miniboss subclasses reuse these same
/// keys under their own table names.
/// </summary>
public class GoblinStats : RangedEnemyStats
{
    public bool BlinkEnabled { get; private set; }
    public float BlinkDelaySeconds { get; private set; }
    public float BlinkMaxDistance { get; private set; }
    public float BlinkMaxHelthFactor { get; private set; }
    public float BlinkTargetOffset { get; private set; }

    public bool PowershotEnabled { get; private set; }
    public float PowershotBulletSpeed { get; private set; }
    public float PowershotBulletMaxDistance { get; private set; }
    public float PowershotDamageMin { get; private set; }
    public float PowershotDamageMax { get; private set; }
    public float PowershotBulletStunDuration { get; private set; }
    
    public bool IllusionEnabled { get; private set; }
    public float IllusionCooldown { get; private set; }
    public int IllusionLevel { get; private set; }
    public float IllusionSpawnAlarmDistance { get; private set; }
    public int IllusionCount { get; private set; }
    public int IllusionTimeoutForPowerShot { get; private set; }

    public bool PoisonedRageEnabled { get; private set; }
    public float PoisonedRageCooldown { get; private set; }
    public float PoisonedRageDuration { get; private set; }
    public float PoisonedRageBaseDamageFactor { get; private set; }
    public float PoisonedRageTicksPerSecond { get; private set; }
    public float PoisonedRageTickDamage { get; private set; }
    public int PoisonedRageTicksCount { get; private set; }

    public GoblinStats(int level) : base("Goblin", level)
    { }

    /// <summary>
    /// Used by subclasses to point the same stat keys at a different table, such as
    /// "GoblinIllusion" or "GoblinMiniboss".
    /// </summary>
    protected GoblinStats(string unitName, int level) : base(unitName, level)
    { }

    protected override void updateStatsInternal()
    {
        // Base stats are refreshed first, so both Level and the ranged values are current before
        // the ability values are read.
        base.updateStatsInternal();

        // Any nonzero table value, including a negative one, turns the ability on.
        BlinkEnabled = StatsRaw.GetValue("BlinkEnabled", Level) != 0f;
        BlinkDelaySeconds = StatsRaw.GetValue("BlinkDelaySeconds", Level);
        BlinkMaxHelthFactor = StatsRaw.GetValue("BlinkMaxHelthFactor", Level);
        BlinkMaxDistance = StatsRaw.GetValue("BlinkMaxDistance", Level);
        BlinkTargetOffset = StatsRaw.GetValue("BlinkTargetOffset", Level);

        PowershotEnabled = StatsRaw.GetValue("PowershotEnabled", Level) != 0f;
        PowershotBulletSpeed = StatsRaw.GetValue("PowershotBulletSpeed", Level);
        PowershotDamageMin = StatsRaw.GetValue("PowershotDamageMin", Level);
        PowershotDamageMax = StatsRaw.GetValue("PowershotDamageMax", Level);
        PowershotBulletMaxDistance = StatsRaw.GetValue("PowershotBulletMaxDistance", Level);
        PowershotBulletStunDuration = StatsRaw.GetValue("PowershotBulletStunDuration", Level);

        // Unlike the other enable flags, this one needs a strictly positive value, so a negative
        // entry leaves poisoned rage off.
        PoisonedRageEnabled = StatsRaw.GetValue("PoisonedRageEnabled", Level) > 0f;
        PoisonedRageCooldown = StatsRaw.GetValue("PoisonedRageCooldown", Level);
        PoisonedRageDuration = StatsRaw.GetValue("PoisonedRageDuration", Level);
        PoisonedRageBaseDamageFactor = StatsRaw.GetValue("PoisonedRageBaseDamageFactor", Level);
        PoisonedRageTicksPerSecond = StatsRaw.GetValue("PoisonedRageTicksPerSecond", Level);
        PoisonedRageTickDamage = StatsRaw.GetValue("PoisonedRageTickDamage", Level);
        // The cast to int truncates toward zero, so a table value of 2.9 gives 2 ticks.
        PoisonedRageTicksCount = (int)StatsRaw.GetValue("PoisonedRageTicksCount", Level);

        IllusionEnabled = StatsRaw.GetValue("IllusionEnabled", Level) != 0f;
        IllusionCooldown = StatsRaw.GetValue("IllusionCooldown", Level);
        // Used as the level of the spawned illusions, truncated from the table value in the same
        // way as the counts.
        IllusionLevel = (int)StatsRaw.GetValue("IllusionLevel", Level);
        IllusionSpawnAlarmDistance = StatsRaw.GetValue("IllusionSpawnAlarmDistance", Level);
        IllusionCount = (int)StatsRaw.GetValue("IllusionCount", Level);
        IllusionTimeoutForPowerShot = (int)StatsRaw.GetValue("IllusionTimeoutForPowerShot", Level);
    }
}
