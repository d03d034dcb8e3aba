/// <summary>
/// Per-level shaman tuning values, read from StatsRaw by key and Level after the base ranged stats
/// load. Flags are true for any nonzero value, and some amounts are truncated to whole numbers. The
/// controller reads these to decide which specials are enabled, with their cooldowns, ranges and
/// strengths.
/// </summary>
public class ShamanStats : RangedEnemyStats
{
	public bool Special1Enabled { get; private set; }
	public float Special1DelaySeconds { get; private set; }
    public float Special1MinDistance { get; private set; }
    public float Special1MaxDistance { get; private set; }
	public float Special1Radius { get; private set; }
	public float Special1TimeToExplode { get; private set; }
	public float Special1StatusTime { get; private set; }
	public float Special1SpeedPenalty { get; private set; }
	
    /// <summary>
    /// A float compared against an integer attack counter; zero or less turns the armor-break
    /// bullet off.
    /// </summary>
    public float Special2CountToAttack { get; private set; }
    public float Special2ArmorFactor { get; private set; }
    public float Special2Duration { get; private set; }

    public bool HealTotemEnabled { get; private set; }
	public float HealTotemCooldown { get; private set; }
    public int HealTotemLevel { get; private set; }

    public bool HealEnemyEnabled { get; private set; }
    public float HealEnemyCooldown { get; private set; }
    public int HealEnemyAmount { get; private set; }
    /// <summary>
    /// A target qualifies for healing below this fraction of its max health, e.g. 0.5 means under
    /// half.
    /// </summary>
    public float HealEnemyMinTargetHealthFactor { get; private set; }
    /// <summary>
    /// Second heal trigger: missing health above this amount, loaded truncated to a whole number.
    /// </summary>
    public float HealEnemyMinTargetHealthAbs { get; private set; }

    public bool InvulnerableBubbleEnabled { get; private set; }
    public float InvulnerableBubbleCooldown { get; private set; }
    /// <summary>
    /// Bubble candidates must be under this fraction of their max health.
    /// </summary>
    public float InvulnerableBubbleMaxHealthFactor { get; private set; }
    public float InvulnerableBubbleDuration { get; private set; }

    public ShamanStats (int level) 
		: base("Shaman", level)
	{}

	/// <summary>
	/// Lets a subclass read the same keys under a different unit name.
	/// </summary>
	protected ShamanStats(string unitName, int level) : base(unitName, level)
	{}

	/// <summary>
	/// Runs the base update first, then reloads every shaman value for the current Level.
	/// </summary>
	protected override void updateStatsInternal ()
	{
		base.updateStatsInternal();

		// Frost trap keys use the short "Sp1" prefix, unlike the other groups.
		Special1Enabled = StatsRaw.GetValue("Sp1Enabled", Level) != 0;
		Special1DelaySeconds = StatsRaw.GetValue("Sp1DelaySeconds", Level);
		Special1MinDistance = StatsRaw.GetValue("Sp1MinDistance", Level);
		Special1MaxDistance = StatsRaw.GetValue("Sp1MaxDistance", Level);
		Special1Radius = StatsRaw.GetValue("Sp1Radius", Level);
		Special1TimeToExplode = StatsRaw.GetValue("Sp1TimeToExplode", Level);
		Special1StatusTime = StatsRaw.GetValue("Sp1StatusTime", Level);
		Special1SpeedPenalty = StatsRaw.GetValue("Sp1SpeedPenalty", Level);

        Special2CountToAttack = StatsRaw.GetValue("Special2CountToAttack", Level);
        Special2ArmorFactor = StatsRaw.GetValue("Special2ArmorFactor", Level);
        Special2Duration = StatsRaw.GetValue("Special2Duration", Level);

        HealTotemEnabled = StatsRaw.GetValue("HealTotemEnabled", Level) != 0;
		HealTotemCooldown = StatsRaw.GetValue("HealTotemCooldown", Level);
		// The cast truncates toward zero, e.g. 2.9 gives level 2.
		HealTotemLevel = (int) StatsRaw.GetValue("HealTotemLevel", Level);

        HealEnemyEnabled = StatsRaw.GetValue("HealEnemyEnabled", Level) != 0;
        HealEnemyCooldown = StatsRaw.GetValue("HealEnemyCooldown", Level);
        HealEnemyAmount = (int)StatsRaw.GetValue("HealEnemyAmount", Level);
        HealEnemyMinTargetHealthFactor = StatsRaw.GetValue("HealEnemyMinTargetHealthFactor", Level);
        HealEnemyMinTargetHealthAbs = (int)StatsRaw.GetValue("HealEnemyMinTargetHealthAbs", Level);

        InvulnerableBubbleEnabled = StatsRaw.GetValue("InvulnerableBubbleEnabled", Level) != 0;
        InvulnerableBubbleCooldown = StatsRaw.GetValue("InvulnerableBubbleCooldown", Level);
        InvulnerableBubbleMaxHealthFactor = StatsRaw.GetValue("InvulnerableBubbleMaxHealthFactor", Level);
        InvulnerableBubbleDuration = StatsRaw.GetValue("InvulnerableBubbleDuration", Level);
    }
}
