/// <summary>
/// Per-level yeti tuning values, loaded by key from StatsRaw for the unit name after the base enemy
/// stats. Flags are true for any nonzero value, and the two enemy-count thresholds are truncated to
/// integers. The controller reads the armor-decrease, rage and total-rush groups when choosing and
/// applying specials.
/// </summary>
public class YetiStats : EnemyStats
{
	/// <summary>
	/// Chance per qualifying base-attack hit, compared with a uniform roll in [0, 1]; zero skips
	/// the roll.
	/// </summary>
	public float DecreaseArmorChance { get; private set; }
	public float DecreaseArmorDuration { get; private set; }
    public float DecreaseArmorPenalty { get; private set; }

	public bool RageEnabled { get; private set; }
	public float RageDelaySeconds { get; private set; }
	public float RageMaxRadius { get; private set; }
	/// <summary>
	/// Number of other enemies, not counting the yeti, needed within RageMaxRadius.
	/// </summary>
	public int RageMinEnemies { get; private set; }
	public float RageStatusTime { get; private set; }
	public float RageStatusCritChanceBonus { get; private set; }
	public float RageStatusCritRateBonus { get; private set; }

	public bool HadoukenEnabled { get; private set; }
	public float HadoukenCooldown { get; private set; }
	public float HadoukenRadius { get; private set; }
	public float HadoukenDamageFactor { get; private set; }
	public float HadoukenSlowdownTime { get; private set; }
	public float HadoukenMoveSpeedPenalty { get; private set; }
	public float HadoukenAttackSpeedPenalty { get; private set; }

	public bool TotalRushEnabled { get; private set; }
	public float TotalRushCooldown { get; private set; }
	/// <summary>
	/// Number of other enemies needed within TotalRushRadius before the rush can start.
	/// </summary>
	public int TotalRushMinEnemies { get; private set; }
	public float TotalRushRadius { get; private set; }
	public float TotalRushDuration { get; private set; }
	/// <summary>
	/// Passed as the move-speed modifier factor to each enemy inside TotalRushRadius.
	/// </summary>
	public float TotalRushSpeedFactor { get; private set; }

	public YetiStats(int level)
		: base("Yeti", level)
	{
	}

    /// <summary>
    /// Lets a subclass read the same keys under its own unit name.
    /// </summary>
    protected YetiStats(string unitName, int level) : base (unitName, level)
    {
    }

    /// <summary>
    /// Base values load first, then every yeti value is refreshed for the current Level.
    /// </summary>
    protected override void updateStatsInternal()
	{
		base.updateStatsInternal();

		DecreaseArmorChance = StatsRaw.GetValue("DecreaseArmorChance", Level);
		DecreaseArmorDuration = StatsRaw.GetValue("DecreaseArmorDuration", Level);
        DecreaseArmorPenalty = StatsRaw.GetValue("DecreaseArmorPenalty", Level);
		
		RageEnabled = StatsRaw.GetValue("RageEnabled", Level) != 0 ? true : false;
		RageDelaySeconds = StatsRaw.GetValue("RageDelaySeconds", Level);
		RageMaxRadius = StatsRaw.GetValue("RageMaxRadius", Level);
		RageMinEnemies = (int)StatsRaw.GetValue("RageMinEnemies", Level);
		RageStatusTime = StatsRaw.GetValue("RageStatusTime", Level);
		RageStatusCritChanceBonus = StatsRaw.GetValue("RageStatusCritChanceBonus", Level);
		RageStatusCritRateBonus = StatsRaw.GetValue("RageStatusCritRateBonus", Level);
		
		HadoukenEnabled = StatsRaw.GetValue("HadoukenEnabled", Level) != 0;
		HadoukenCooldown = StatsRaw.GetValue("HadoukenCooldown", Level);
		HadoukenRadius = StatsRaw.GetValue("HadoukenRadius", Level);
		HadoukenDamageFactor = StatsRaw.GetValue("HadoukenDamageFactor", Level);
		HadoukenSlowdownTime = StatsRaw.GetValue("HadoukenSlowdownTime", Level);
		HadoukenMoveSpeedPenalty = StatsRaw.GetValue("HadoukenMoveSpeedPenalty", Level);
		HadoukenAttackSpeedPenalty = StatsRaw.GetValue("HadoukenAttackSpeedPenalty", Level);
		
		TotalRushEnabled = StatsRaw.GetValue("TotalRushEnabled", Level) != 0;
		TotalRushCooldown = StatsRaw.GetValue("TotalRushCooldown", Level);
		TotalRushMinEnemies = (int)StatsRaw.GetValue("TotalRushMinEnemies", Level);
		TotalRushRadius = StatsRaw.GetValue("TotalRushRadius", Level);
		TotalRushDuration = StatsRaw.GetValue("TotalRushDuration", Level);
		TotalRushSpeedFactor = StatsRaw.GetValue("TotalRushSpeedFactor", Level);
	}
}
