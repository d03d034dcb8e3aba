/*
 * Per-level sludge tuning read from StatsRaw after the ranged base stats. It covers hide and move
 * cooldowns, bullet range and explosion radius, and the optional poison death blast.
 */
using UnityEngine;

public class SludgeStats : RangedEnemyStats {

    #region Params
    public float HideCooldown { get; private set; }
    public float MoveCooldown { get; private set; }

    public float MaxBulletDistance { get; private set; }
    public float ExplosionRadius { get; private set; }

    public bool ExplosionDeathEnabled { get; private set; }
    public float ExplosionDeathRadius { get; private set; }
    public float ExplosionDeathPoisonTicksPerSecond { get; private set; }
    public float ExplosionDeathPoisonTickDamage { get; private set; }
    public int ExplosionDeathPoisonTicksCount { get; private set; }
    #endregion

    public SludgeStats(int level) : base ("Sludge", level) {

    }

    protected SludgeStats(string unitName, int level) : base(unitName, level) {
    }

    protected override void updateStatsInternal() {
        base.updateStatsInternal();

        // Both cooldowns are in seconds, counted down with Time.deltaTime by the controller.
        HideCooldown = StatsRaw.GetValue("HideCooldown", Level);
        MoveCooldown = StatsRaw.GetValue("MoveCooldown", Level);

        MaxBulletDistance = StatsRaw.GetValue("MaxBulletDistance", Level);
        ExplosionRadius = StatsRaw.GetValue("ExplosionRadius", Level);

        // Stored as a number; any nonzero value enables the death blast.
        ExplosionDeathEnabled = StatsRaw.GetValue("ExplosionDeathEnabled", Level) != 0.0f;
        ExplosionDeathRadius = StatsRaw.GetValue("ExplosionDeathRadius", Level);
        // This is a rate, not a duration; the controller converts it to seconds per tick.
        ExplosionDeathPoisonTicksPerSecond = StatsRaw.GetValue("ExplosionDeathPoisonTicksPerSecond", Level);
        ExplosionDeathPoisonTickDamage = StatsRaw.GetValue("ExplosionDeathPoisonTickDamage", Level);
        // The cast truncates, so 2.9 ticks becomes 2.
        ExplosionDeathPoisonTicksCount = (int)StatsRaw.GetValue("ExplosionDeathPoisonTicksCount", Level);
    }

}
