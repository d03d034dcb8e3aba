/// <summary>
/// Archer hero stats: the values of the archer's skills, per talent level from StatsRaw (a level
/// of 0, not learned, gives 0), and the single values of the arrows.
/// </summary>
public class ArcherStats : HeroStats
{
    /// <summary>
    /// The constructor sets nothing of its own, so every property below keeps 0 until
    /// updateStatsInternal runs, the only place their private setters are used.
    /// </summary>
    public ArcherStats()
        : base("Archer", PlayerInfo.HeroId.Archer)
    {
    }

    // regular and combo finishing arrows
    public float ArrowSpeed { get; private set; }
    public float ArrowDistance { get; private set; }
    public float ElectricArrowAttackRate { get; private set; }
    public float LightningDamageRate { get; private set; }
    public float LightningRadius { get; private set; }
    public float SlowDownTime { get; private set; }
    public float SlowDownSpeedPenalty { get; private set; }
    public float SlowDownAttackPenalty { get; private set; }

    // special 1: trap
    public int TrapLevel { get; private set; }
    /// <summary>
    /// Like every trap value, this is 0 while the trap talent is unlearned, so trap values must not
    /// be used as divisors without checking TrapLevel.
    /// </summary>
    public float TrapCooldown { get; private set; }
    public float TrapDuration { get; private set; }
    public float TrapRadius { get; private set; }
    public float TrapDamageFactor { get; private set; }

    // special 2: heavy shot
    public int HeavyShotLevel { get; private set; }
    public float HeavyShotCooldown { get; private set; }
    public float HeavyShotAttackRate { get; private set; }
    public float HeavyShotDistance { get; private set; }
    public float HeavyShotSpeed { get; private set; }
    public float HeavyShotExplosionRadius { get; private set; }

    // special 3: blink
    public int BlinkLevel { get; private set; }
    public float BlinkCooldown { get; private set; }
    public float BlinkDistance { get; private set; }

    /// <summary>
    /// Refills every archer property after the base stats. Arrow values are read as single entries
    /// from StatsRaw, and skill values are read at the row of the current talent level.
    /// </summary>
    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();

        // These arrow values do not depend on any talent level, so they stay the same however the
        // talents are learned.
        ArrowSpeed = StatsRaw.GetSingleValue("ArrowSpeed");
        ArrowDistance = StatsRaw.GetSingleValue("ArrowDistance");
        ElectricArrowAttackRate = StatsRaw.GetSingleValue("ElectricArrowAttackRate");
        LightningDamageRate = StatsRaw.GetSingleValue("LightningDamageRate");
        LightningRadius = StatsRaw.GetSingleValue("LightningRadius");
        SlowDownTime = StatsRaw.GetSingleValue("SlowDownTime");
        SlowDownSpeedPenalty = StatsRaw.GetSingleValue("SlowDownSpeedPenalty");
        SlowDownAttackPenalty = StatsRaw.GetSingleValue("SlowDownAttackPenalty");

        // Each skill's level is read once and reused for all its values, so every value of one
        // skill comes from the same table row.
        TrapLevel = TalantLevel(TalantId.Special1);
        TrapCooldown = TalantValue("TrapCooldown", TrapLevel);
        TrapDuration = TalantValue("TrapDuration", TrapLevel);
        TrapRadius = TalantValue("TrapRadius", TrapLevel);
        TrapDamageFactor = TalantValue("TrapDamageFactor", TrapLevel);

        HeavyShotLevel = TalantLevel(TalantId.Special2);
        HeavyShotCooldown = TalantValue("HeavyShotCooldown", HeavyShotLevel);
        HeavyShotAttackRate = TalantValue("HeavyShotAttackRate", HeavyShotLevel);
        HeavyShotDistance = TalantValue("HeavyShotDistance", HeavyShotLevel);
        HeavyShotSpeed = TalantValue("HeavyShotSpeed", HeavyShotLevel);
        HeavyShotExplosionRadius = TalantValue("HeavyShotExplosionRadius", HeavyShotLevel);

        BlinkLevel = TalantLevel(TalantId.Special3);
        BlinkCooldown = TalantValue("BlinkCooldown", BlinkLevel);
        BlinkDistance = TalantValue("BlinkDistance", BlinkLevel);
    }

    /// <summary>
    /// Table rows are indexed by talent level minus one, so level 1 reads row 0.
    /// </summary>
    private float TalantValue(string valueName, int talantLevel)
    {
        // Level 3 reads row 2; level 0, or any negative level, skips the table and gives 0, so an
        // unlearned skill gets zero cooldown, radius and so on.
        return talantLevel > 0 ? StatsRaw.GetValue(valueName, talantLevel - 1) : 0.0f;
    }
}
