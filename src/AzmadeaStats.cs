/// <summary>
/// Holds per-level tuning values for the boss under the "Azmadea" key. updateStatsInternal first
/// runs the base update, then reads each property from StatsRaw by its own name at the current
/// Level. The three counts are truncated by the int cast, so 3.9 becomes 3. The setters are
/// private, so only this refresh changes the values. The controller counts the time values down
/// with Time.deltaTime as seconds, compares the health levels against Health/MaxHealth, and
/// multiplies the factors into rolled damage, max health or move speed.
/// </summary>
public class AzmadeaStats : EnemyStats
{
	public AzmadeaStats(int level) : base("Azmadea", level){}

    public float JumpCooldown { get; private set; }
	public float JumpHoldTime { get; private set; }
	public float AimingDoneHoldTime { get; private set; }
	public float AimSpeedFactor { get; private set; }
	public float LandingStunTimeMin { get; private set; }
	public float LandingStunTimeMax { get; private set; }
	public float LandingExplosionDamageFactorMin { get; private set; }
	public float LandingExplosionDamageFactorMax { get; private set; }
	public float LandingExplosionRadius { get; private set; }
	public float LandingTimeOut { get; private set; }
    public float HealCooldown { get; private set; }
	public float HealMinHealthLevel { get; private set; }
	public float HealDelaySludgeShoot { get; private set; }
	public int HealSludgeCount { get; private set; }
	public float HealDefenceFactor { get; private set; }
	public float HealAmountHealingFactor { get; private set; }
	public float HealSludgeSpawnDistance { get; private set; }
	public float HealSludgeSpawnDeviation { get; private set; }
	public float Phase2HealthLevel { get; private set; }
	public float Ph2BaseMoveSpeedMultiplicator { get; private set; }
	public float Ph2CycleMoveSpeedMultiplicator { get; private set; }
    public float PoisonVolleyCooldown { get; private set; }
    public float PoisonVolleyPumpingTime { get; private set; }
    public int PoisonVolleyShellCount { get; private set; }
    public float PoisonVolleyShootDelay { get; private set; }
    public float PoisonVolleyAimingTime { get; private set; }
    public float PoisonVolleyExplosionRadius { get; private set; }
    public float PoisonVolleyExplosionDamageFactor { get; private set; }
    public float PoisonTicksPerSecond { get; private set; }
    public float PoisonTickDamage { get; private set; }
    public int PoisonTicksCount { get; private set; }

    protected override void updateStatsInternal()
	{
		base.updateStatsInternal();

		JumpCooldown = StatsRaw.GetValue("JumpCooldown", Level);
		JumpHoldTime = StatsRaw.GetValue("JumpHoldTime", Level);
		AimingDoneHoldTime = StatsRaw.GetValue("AimingDoneHoldTime", Level);
		AimSpeedFactor = StatsRaw.GetValue("AimSpeedFactor", Level);
		LandingStunTimeMin = StatsRaw.GetValue("LandingStunTimeMin", Level);
		LandingStunTimeMax = StatsRaw.GetValue("LandingStunTimeMax", Level);
		LandingExplosionDamageFactorMin = StatsRaw.GetValue("LandingExplosionDamageFactorMin", Level);
		LandingExplosionDamageFactorMax = StatsRaw.GetValue("LandingExplosionDamageFactorMax", Level);
		LandingExplosionRadius = StatsRaw.GetValue("LandingExplosionRadius", Level);
		LandingTimeOut = StatsRaw.GetValue("LandingTimeOut", Level);
		HealCooldown = StatsRaw.GetValue("HealCooldown", Level);
		HealMinHealthLevel = StatsRaw.GetValue("HealMinHealthLevel", Level);
		HealDelaySludgeShoot = StatsRaw.GetValue("HealDelaySludgeShoot", Level);
		HealSludgeCount = (int)StatsRaw.GetValue("HealSludgeCount", Level);
		HealDefenceFactor = StatsRaw.GetValue("HealDefenceFactor", Level);
		HealAmountHealingFactor = StatsRaw.GetValue("HealAmountHealingFactor", Level);
		HealSludgeSpawnDistance = StatsRaw.GetValue("HealSludgeSpawnDistance", Level);
		HealSludgeSpawnDeviation = StatsRaw.GetValue("HealSludgeSpawnDeviation", Level);
		Phase2HealthLevel = StatsRaw.GetValue("Phase2HealthLevel", Level);
		Ph2BaseMoveSpeedMultiplicator = StatsRaw.GetValue("Ph2BaseMoveSpeedMultiplicator", Level);
		Ph2CycleMoveSpeedMultiplicator = StatsRaw.GetValue("Ph2CycleMoveSpeedMultiplicator", Level);
		PoisonVolleyCooldown = StatsRaw.GetValue("PoisonVolleyCooldown", Level);
        PoisonVolleyPumpingTime = StatsRaw.GetValue("PoisonVolleyPumpingTime", Level);
        PoisonVolleyShellCount = (int)StatsRaw.GetValue("PoisonVolleyShellCount", Level);
        PoisonVolleyShootDelay = StatsRaw.GetValue("PoisonVolleyShootDelay", Level);
        PoisonVolleyAimingTime = StatsRaw.GetValue("PoisonVolleyAimingTime", Level);
        PoisonVolleyExplosionRadius = StatsRaw.GetValue("PoisonVolleyExplosionRadius", Level);
        PoisonVolleyExplosionDamageFactor = StatsRaw.GetValue("PoisonVolleyExplosionDamageFactor", Level);
        PoisonTicksPerSecond = StatsRaw.GetValue("PoisonTicksPerSecond", Level);
        PoisonTickDamage = StatsRaw.GetValue("PoisonTickDamage", Level);
        PoisonTicksCount = (int)StatsRaw.GetValue("PoisonTicksCount", Level);
    }
}
