/*
 * Per-unit stats built from a unit's raw CSV table. UnitStats keeps two lists indexed by StatId:
 * base values taken from UnitStatsRaw at Level, and current values. Current values are reset from
 * base and then changed by the unit's statuses. UnitStatsRaw reads "Stats/<unit>StatsRaw" into
 * named per-level arrays and clamps lookups to the last entry.
 */
using System;
using System.Collections.Generic;

public class UnitStats
{
    /// <summary>
    /// The lists get only a capacity here; the constructor adds one zero per StatId so they can be
    /// indexed.
    /// </summary>
    protected List<float> statsValuesBase = new List<float>(Enum.GetValues(typeof(StatsDB.StatId)).Length),
        statsValuesCurrent = new List<float>(Enum.GetValues(typeof(StatsDB.StatId)).Length);

    /// <summary>
    /// Level is still 0 here, so the first base values come from index 0 of each array. The raw
    /// table is the shared object cached by StatsDB.GetStats.
    /// </summary>
    protected UnitStats(string unitName)
    {

        for (int i = (Enum.GetValues(typeof(StatsDB.StatId)).Length - 1); i >= 0; --i)
        {
            this.statsValuesBase.Add(0);
            this.statsValuesCurrent.Add(0);
        }

        this.UnitName = unitName;
        StatsRaw = StatsDB.GetStats(this.UnitName);
        updateBaseStats();
        copyCurrentStats();
    }

    public string UnitName { get; private set; }
    public int Level { get; protected set; }
    protected UnitStatsRaw StatsRaw { get; private set; }
    
    /// <summary>
    /// Current value, including whatever the last ApplyStatuses applied.
    /// </summary>
    public float StatValue(StatsDB.StatId statId)
    {
        return statsValuesCurrent[(int)statId];
    }

    /// <summary>
    /// First entry of the stat's raw array, ignoring Level and statuses.
    /// </summary>
    public float StatValueRaw(StatsDB.StatId statId)
    {
        return StatsRaw.GetSingleValue(statId.ToString());
    }

    /// <summary>
    /// Equals v / (1000 + v). A value of 500 gives 0.333 and 1000 gives 0.5, and positive values
    /// stay below 1.
    /// </summary>
    public float StatFactor(StatsDB.StatId statId)
    {
        float v = StatValue(statId);
        return v * 0.001f / (1.0f + v * 0.001f);
    }

    public float StatFactorRaw(StatsDB.StatId statId)
    {
        float v = StatValueRaw(statId);
        return v * 0.001f / (1.0f + v * 0.001f);
    }

    /// <summary>
    /// Current values are reset to base first, so modifiers from earlier calls never pile up.
    /// </summary>
    public void ApplyStatuses(CharacterStatusContainer container)
    {
        copyCurrentStats();
        container.ApplyStatModifiers(ref this.statsValuesCurrent);
    }

    protected void copyCurrentStats()
    {
        for (int i = (Enum.GetValues(typeof(StatsDB.StatId)).Length - 1); i >= 0; --i)
        {
            this.statsValuesCurrent[i] = this.statsValuesBase[i];
        }
    }

    /// <summary>
    /// The twelve stats read from the table use Level. LifeSteal through ExperienceBoost are forced
    /// to 0, and AttackStun is not touched, so it keeps the 0 the constructor added.
    /// </summary>
    void updateBaseStats()
    {
        this.statsValuesBase[(int)StatsDB.StatId.Health] = StatsRaw.GetStatValue(StatsDB.StatId.Health, Level);
        this.statsValuesBase[(int)StatsDB.StatId.AttackPower] = StatsRaw.GetStatValue(StatsDB.StatId.AttackPower, Level);
        this.statsValuesBase[(int)StatsDB.StatId.AttackBonus] = StatsRaw.GetStatValue(StatsDB.StatId.AttackBonus, Level);
        this.statsValuesBase[(int)StatsDB.StatId.MoveSpeed] = StatsRaw.GetStatValue(StatsDB.StatId.MoveSpeed, Level);
        this.statsValuesBase[(int)StatsDB.StatId.AttackSpeed] = StatsRaw.GetStatValue(StatsDB.StatId.AttackSpeed, Level);
        this.statsValuesBase[(int)StatsDB.StatId.Defence] = StatsRaw.GetStatValue(StatsDB.StatId.Defence, Level);
        this.statsValuesBase[(int)StatsDB.StatId.MagicDefence] = StatsRaw.GetStatValue(StatsDB.StatId.MagicDefence, Level);
        this.statsValuesBase[(int)StatsDB.StatId.CritChance] = StatsRaw.GetStatValue(StatsDB.StatId.CritChance, Level);
        this.statsValuesBase[(int)StatsDB.StatId.CritRate] = StatsRaw.GetStatValue(StatsDB.StatId.CritRate, Level);
        this.statsValuesBase[(int)StatsDB.StatId.BlockChance] = StatsRaw.GetStatValue(StatsDB.StatId.BlockChance, Level);
        this.statsValuesBase[(int)StatsDB.StatId.BlockAmount] = StatsRaw.GetStatValue(StatsDB.StatId.BlockAmount, Level);
        this.statsValuesBase[(int)StatsDB.StatId.DodgeChance] = StatsRaw.GetStatValue(StatsDB.StatId.DodgeChance, Level);
        this.statsValuesBase[(int)StatsDB.StatId.LifeSteal] = 0;
        this.statsValuesBase[(int)StatsDB.StatId.DefencePierce] = 0;
        this.statsValuesBase[(int)StatsDB.StatId.HealthRegenerate] = 0;
        this.statsValuesBase[(int)StatsDB.StatId.GoldRateBoost] = 0;
        this.statsValuesBase[(int)StatsDB.StatId.DropRateBoost] = 0;
        this.statsValuesBase[(int)StatsDB.StatId.ExperienceBoost] = 0;

    }
        
    /// <summary>
    /// Recomputes base through the overridable hook, then resets current values. Applied statuses
    /// are lost until ApplyStatuses runs again.
    /// </summary>
    public void UpdateStats()
    {
        updateStatsInternal();
        copyCurrentStats();
    }

    /// <summary>
    /// Overrides can change how base values are built; calling this base version keeps the
    /// table-driven values.
    /// </summary>
    protected virtual void updateStatsInternal()
    {
        updateBaseStats();
    }
}

public class UnitStatsRaw
{
    /// <summary>
    /// Value name to per-level array. A read failure keeps the previous dictionary, while a parse
    /// failure stores the null that LoadDictionary returned.
    /// </summary>
    Dictionary<string, float[]> customValues;
    string unitName;

    /// <summary>
    /// The load result is not checked, so a unit whose table is missing still gets an object.
    /// </summary>
    public UnitStatsRaw(string unitName_)
    {
        unitName = unitName_;
        Reload();
    }

    public bool Reload()
    {
        return ReloadStats();
    }

    bool ReloadStats()
    {
        string assetName = "Stats/" + unitName + "StatsRaw";
        string data = CsvReader.ReadAsset(assetName);
        if (data == null)
        {
            UnityEngine.Debug.LogError("Failed to load DB for hero '" + unitName + "': resource '" + assetName + "' not found!");
            return false;
        }

        customValues = CsvReader.LoadDictionary(data);
        return customValues != null;
    }

    /// <summary>
    /// The dictionary indexer throws for an unknown name, so the null and empty checks in the
    /// getters below only cover an array stored as null or empty.
    /// </summary>
    public float[] GetArray(string valueName)
    {
        return customValues[valueName];
    }

    public float GetStatValue(StatsDB.StatId statId, int level)
    {
        return GetValue(statId.ToString(), level);
    }

    /// <summary>
    /// Clamped to the last entry: with [100, 120, 150], level 1 gives 120 and level 5 gives 150. A
    /// null or empty array gives 0.
    /// </summary>
    public float GetValue(string valueName, int level)
    {
        float[] arr = GetArray(valueName);
        return (arr == null || arr.Length == 0) ? 0 : (level >= arr.Length ? arr[arr.Length - 1] : arr[level]); 
    }

    public float GetSingleValue(string valueName)
    {
        float[] arr = GetArray(valueName);
        return (arr == null || arr.Length == 0) ? 0 : arr[0];
    }
}
