/// <summary>
/// Holds the troll's ability settings, read per level from the raw stats table each time stats
/// update, after the base enemy stats. Each Enabled flag is true for any nonzero table value. The
/// protected constructor lets variants such as the mini boss read the same keys under their own
/// unit name.
/// </summary>
public class TrollStats : EnemyStats
{
    public TrollStats(int level) : base("Troll", level)
    {
    }

    protected TrollStats(string unitName, int level) : base(unitName, level)
    {
    }

    /// <summary>
    /// Shield settings: used when health is at or below Special1MinHealthFactor of its maximum,
    /// with Special1DelaySeconds between uses.
    /// </summary>
    public bool Special1Enabled { get; private set; }
    public float Special1DelaySeconds { get; private set; }
    public float Special1MinHealthFactor { get; private set; }
    public float Special1StatusTime { get; private set; }
    public float Special1BlockChance { get; private set; }
    public float Special1BlockAmount { get; private set; }
    
    /// <summary>
    /// Power hit settings: the damage factor scales the rolled attack damage, and the radius, stun
    /// chance and stun time go to the explosion.
    /// </summary>
    public bool Special2Enabled { get; private set; }
    public float Special2Cooldown { get; private set; }
    public float Special2DamageFactor { get; private set; }
    public float Special2Radius { get; private set; }
    public float Special2StunTime { get; private set; }
    public float Special2StunChance { get; private set; }

    /// <summary>
    /// Chance and duration of a stun added to ordinary melee attacks.
    /// </summary>
    public bool Specia3Enabled { get; private set; }
    public float Specia3StunChance { get; private set; }
    public float Specia3StunTime { get; private set; }

    /// <summary>
    /// Net settings: the cooldown also serves as the delay before the first throw, and the minimum
    /// and maximum distances bound the range at which a throw can start.
    /// </summary>
    public bool HuntingNetEnabled { get; private set; }
    public float HuntingNetCooldown { get; private set; }
    public float HuntingNetMinDistance { get; private set; }
    public float HuntingNetMaxDistance { get; private set; }
    public float HuntingNetBulletSpeed { get; private set; }
    public float HuntingNetImmobilizeRadius { get; private set; }
    public float HuntingNetImmobilizeDuration { get; private set; }

    protected override void updateStatsInternal()
    {
        base.updateStatsInternal();
        // Table keys are matched exactly as written here, so the Sp1 prefix, the Special2 prefix
        // and the Specia3 spelling must match the table's names.
        Special1Enabled = StatsRaw.GetValue("Sp1Enabled", Level) != 0;
        Special1DelaySeconds = StatsRaw.GetValue("Sp1DelaySeconds", Level);
        Special1MinHealthFactor = StatsRaw.GetValue("Sp1MinHealthFactor", Level);
        Special1StatusTime = StatsRaw.GetValue("Sp1StatusTime", Level);
        Special1BlockChance = StatsRaw.GetValue("Sp1BlockChance", Level);
        Special1BlockAmount = StatsRaw.GetValue("Sp1BlockAmount", Level);
            
        Special2Enabled = StatsRaw.GetValue("Sp2Enabled", Level) != 0;
        Special2Cooldown = StatsRaw.GetValue("Special2Cooldown", Level);
        Special2DamageFactor = StatsRaw.GetValue("Special2DamageFactor", Level);
        Special2Radius = StatsRaw.GetValue("Special2Radius", Level);
        Special2StunTime = StatsRaw.GetValue("Special2StunTime", Level);
        Special2StunChance = StatsRaw.GetValue("Special2StunChance", Level);

        Specia3Enabled = StatsRaw.GetValue("Specia3Enabled", Level) != 0;
        Specia3StunChance = StatsRaw.GetValue("Specia3StunChance", Level);
        Specia3StunTime = StatsRaw.GetValue("Specia3StunTime", Level);

        // A missing or zero HuntingNetEnabled value turns the net off even if the other net values
        // are set.
        HuntingNetEnabled = StatsRaw.GetValue("HuntingNetEnabled", Level) != 0;
        HuntingNetCooldown = StatsRaw.GetValue("HuntingNetCooldown", Level);
        HuntingNetMinDistance = StatsRaw.GetValue("HuntingNetMinDistance", Level);
        HuntingNetMaxDistance = StatsRaw.GetValue("HuntingNetMaxDistance", Level);
        HuntingNetBulletSpeed = StatsRaw.GetValue("HuntingNetBulletSpeed", Level);
        HuntingNetImmobilizeRadius = StatsRaw.GetValue("HuntingNetImmobilizeRadius", Level);
        HuntingNetImmobilizeDuration = StatsRaw.GetValue("HuntingNetImmobilizeDuration", Level);
    }
}
