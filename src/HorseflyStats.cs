/// <summary>
/// Per-level horsefly tuning for the sting and rage abilities, read from StatsRaw by unit name and
/// level whenever updateStatsInternal runs. The protected constructor lets subclasses reuse every
/// key under another unit name, as the miniboss does.
/// </summary>
public class HorseflyStats : EnemyStats {

    #region Params
    public bool StingEnabled { get; private set; }
    public float StingHealthThreshold { get; private set; }
    public float StingFireDelay { get; private set; }
    public float StingDamageMultiplier { get; private set; }
    public float StingLifeDrainMultiplier { get; private set; }
    public int StingLifeDrainTickCount { get; private set; }
    public float StingLifeDrainTickDuration { get; private set; }
    public float StingCooldownTime { get; private set; }
    public float StingFlyDistanceMax { get; private set; }
    public float StingFlySpeedMultiplier { get; private set; }
    public float StingSpeed { get; private set; }
    public float StingMaxFireDistane { get; private set; }

    public bool RageEnabled { get; private set; }
    /// <summary>
    /// Hits needed to fill the rage level; the controller caps RageLevel at this value.
    /// </summary>
    public int RageEnableHitCount { get; private set; }
    public float RageDamageMultiplier { get; private set; }
    public float RageHitTimeout { get; private set; }
    /// <summary>
    /// Number of landed rage strikes before rage ends.
    /// </summary>
    public int RageAttacksCount { get; private set; }
    #endregion

    public HorseflyStats(int level) : base("Horsefly", level) {

    }

    protected HorseflyStats(string unitName, int level) : base(unitName, level) {
    }

    protected override void updateStatsInternal() {
        // Flags are stored as numbers, and any nonzero value means enabled.
        StingEnabled = StatsRaw.GetValue("StingEnabled", Level) != 0.0f;
        StingHealthThreshold = StatsRaw.GetValue("StingHealthThreshold", Level);
        StingFireDelay = StatsRaw.GetValue("StingFireDelay", Level);
        StingDamageMultiplier = StatsRaw.GetValue("StingDamageMultiplier", Level);
        StingLifeDrainMultiplier = StatsRaw.GetValue("StingLifeDrainMultiplier", Level);
        // Counts are truncated by the cast, so 3.7 becomes 3.
        StingLifeDrainTickCount = (int)StatsRaw.GetValue("StingLifeDrainTickCount", Level);
        StingLifeDrainTickDuration = StatsRaw.GetValue("StingLifeDrainTickDuration", Level);
        StingCooldownTime = StatsRaw.GetValue("StingCooldownTime", Level);
        StingFlyDistanceMax = StatsRaw.GetValue("StingFlyDistanceMax", Level);
        StingFlySpeedMultiplier = StatsRaw.GetValue("StingFlySpeedMultiplier", Level);
        StingSpeed = StatsRaw.GetValue("StingSpeed", Level);
        StingMaxFireDistane = StatsRaw.GetValue("StingMaxFireDistane", Level);

        RageEnabled = StatsRaw.GetValue("RageEnabled", Level) != 0.0f;
        RageEnableHitCount = (int)StatsRaw.GetValue("RageEnableHitCount", Level);
        RageDamageMultiplier = StatsRaw.GetValue("RageDamageMultiplier", Level);
        RageHitTimeout = StatsRaw.GetValue("RageHitTimeout", Level);
        RageAttacksCount = (int)StatsRaw.GetValue("RageAttacksCount", Level);
        // Base stats are read after the horsefly values here.
        base.updateStatsInternal();
    }

}
