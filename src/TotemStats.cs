/*
 * Per-level totem heal tuning read from StatsRaw after the base enemy stats.
 */
using UnityEngine;

public class TotemStats : EnemyStats {

    #region Params
    public bool HealEnabled { get; private set; }
    /// <summary>
    /// Kept as a double and compared directly against Vector3.Distance results.
    /// </summary>
    public double HealRadius { get; private set; }
    public float HealTickDuration { get; private set; }
    public float HealTickValue { get; private set; }
    public float HealTickValueMultiplier { get; private set; }
    /// <summary>
    /// Kept as a float and compared against an int counter, so 2.5 ends the totem after its third
    /// pulse.
    /// </summary>
    public float HealTickCount { get; private set; }
    #endregion

    public TotemStats(int level) : base("Totem", level) {
    }

    protected override void updateStatsInternal() {
        base.updateStatsInternal();

        HealEnabled = StatsRaw.GetValue("HealEnabled", Level) != 0.0f;
        HealRadius = StatsRaw.GetValue("HealRadius", Level);
        HealTickDuration = StatsRaw.GetValue("HealTickDuration", Level);
        HealTickValue = StatsRaw.GetValue("HealTickValue", Level);
        HealTickValueMultiplier = StatsRaw.GetValue("HealTickValueMultiplier", Level);
        HealTickCount = StatsRaw.GetValue("HealTickCount", Level);
    }
}
