/*
 * Extends the shared hero stats with the Viking's ability values. updateStatsInternal runs the
 * base update, then reads each ability value from StatsRaw at index level minus one for its
 * talent, using 0 while that talent is unlearned. It then folds the two passive talents into
 * statsValuesBase and loads the combo-finish values, which no talent controls. The remaining
 * overrides map the Viking's six talents to localization keys and pass every other talent to the
 * base class.
 */
using UnityEngine;
using CymeVik;
using StatId = StatsDB.StatId;

public class VikingStats : HeroStats
{
	public VikingStats() 
		: base("Viking", PlayerInfo.HeroId.Viking)
	{
	}
	
	public int SwordOfVengeanceLevel { get; private set; }
	
	public float SwordOfVengeanceCooldown { get; private set; }
	
	public float SwordOfVengeanceDamageFactorWave1 { get; private set; }

	public float SwordOfVengeanceDamageFactorWave2 { get; private set; }

	public float SwordOfVengeanceDamageFactorWave3 { get; private set; }

    // stuns
    public float SwordOfVengeanceStunTime1 { get; private set; }
    public float SwordOfVengeanceStunTime2 { get; private set; }
    public float SwordOfVengeanceStunTime3 { get; private set; }

    public int JuggerLevel { get; private set; }

    public float JuggerCooldown { get; private set; }

    public float JuggerAttackRate { get; private set; }

    public int JuggerAttackCount { get; private set; }

    public int DashLevel { get; private set; }

    public float DashCooldown { get; private set; }

    public float DashStunTime { get; private set; }

    public float DashStunRadius { get; private set; }

    public float DashSpeed { get; private set; }

    public float ComboFinishAttackRate { get; private set; }

    public float ComboFinishAttackDistance { get; private set; }

    public float ComboFinishKnockbackDistance { get; private set; }

    public float ComboFinishKnockbackTime { get; private set; }

    /// <summary>
    /// Multiplier for base block chance: 1 while Passive6 is unlearned, else the table value at
    /// index level - 1, so level 2 reads index 1.
    /// </summary>
    public float Passive6BlockChance
    {
        get { return TalantLevel(TalantId.Passive6) > 0 ? StatsRaw.GetValue("Passive6BlockChance", TalantLevel(TalantId.Passive6) - 1) : 1.0f; }
    }

    /// <summary>
    /// Flat block bonus, 0 while unlearned; the table value is truncated to int, so 3.9 gives 3.
    /// </summary>
    public int Passive6BlockAmount
    {
        get { return (int)(TalantLevel(TalantId.Passive6) > 0 ? StatsRaw.GetValue("Passive6BlockAmount", TalantLevel(TalantId.Passive6) - 1) : 0.0f); }
    }

    /// <summary>
    /// Multiplier for the AttackStun stat, a neutral 1 while Passive7 is unlearned.
    /// </summary>
    public float Passive7ChitChance
    {
        get { return TalantLevel(TalantId.Passive7) > 0 ? StatsRaw.GetValue("Passive7ChitChance", TalantLevel(TalantId.Passive7) - 1) : 1.0f; }
    }

    /// <summary>
    /// Display forms of the stats above, formatted by Utility.
    /// </summary>
    public string Passive6BlockChanceH
    {
        get { return Utility.StatChanceToHumanReadable(Passive6BlockChance); }
    }

    public string Passive7ChitChanceH
    {
        get { return Utility.StatChanceToHumanReadable(Passive7ChitChance); }
    }

    public string JuggerAttackRateH
    {
        get { return Utility.StatMulToPercentsHumanReadable(JuggerAttackRate); }
    }

    // ex skill
    public int AnvilStormLevel { get; private set; }

    public int AnvilStormMaxKillsForCharge { get; private set; }

    public float AnvilStormRadius { get; private set; }

    public float AnvilDamageFactor { get; private set; }

    public int AnvilsAmount { get; private set; }

    public float AnvilsFallDuration { get; private set; }

    public float AnvilStormStunTime { get; private set; }

	/// <summary>
	/// Runs the base update before the Viking adjustments, so the passive changes act on the values
	/// the base leaves in statsValuesBase.
	/// </summary>
	protected override void updateStatsInternal()
	{
        base.updateStatsInternal();

        // Each ability level is its talent's level; level 0 gives every dependent value 0, and
        // level n reads the table at index n - 1.
        SwordOfVengeanceLevel = TalantLevel(TalantId.Special1);
        SwordOfVengeanceCooldown = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceCooldown", SwordOfVengeanceLevel - 1) : 0.0f;
        SwordOfVengeanceDamageFactorWave1 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceDamageFactorWave1", SwordOfVengeanceLevel - 1) : 0.0f;
        SwordOfVengeanceDamageFactorWave2 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceDamageFactorWave2", SwordOfVengeanceLevel - 1) : 0.0f;
        SwordOfVengeanceDamageFactorWave3 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceDamageFactorWave3", SwordOfVengeanceLevel - 1) : 0.0f;

        SwordOfVengeanceStunTime1 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceStunTime1", SwordOfVengeanceLevel - 1) : 0.0f;
        SwordOfVengeanceStunTime2 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceStunTime2", SwordOfVengeanceLevel - 1) : 0.0f;
        SwordOfVengeanceStunTime3 = SwordOfVengeanceLevel > 0 ? StatsRaw.GetValue("SwordOfVengeanceStunTime3", SwordOfVengeanceLevel - 1) : 0.0f;

        JuggerLevel = TalantLevel(TalantId.Special2);
        JuggerCooldown = JuggerLevel > 0 ? StatsRaw.GetValue("JuggerCooldown", JuggerLevel - 1) : 0.0f;
        JuggerAttackRate = JuggerLevel > 0 ? StatsRaw.GetValue("JuggerAttackRate", JuggerLevel - 1) : 0.0f;
        // Integer-valued entries are truncated, e.g. a stored 4.9 becomes 4.
        JuggerAttackCount = JuggerLevel > 0 ? (int)StatsRaw.GetValue("JuggerAttackCount", JuggerLevel - 1) : 0;

        DashLevel = TalantLevel(TalantId.Special3);
        DashCooldown = DashLevel > 0 ? StatsRaw.GetValue("DashCooldown", DashLevel - 1) : 0.0f;
        DashStunTime = DashLevel > 0 ? StatsRaw.GetValue("DashStunTime", DashLevel - 1) : 0.0f;
        DashSpeed = DashLevel > 0 ? StatsRaw.GetValue("DashSpeed", DashLevel - 1) : 0.0f;
        // A fixed radius, not read from the table, and set even while Dash is unlearned.
        DashStunRadius = 0.6f;

        AnvilStormLevel = TalantLevel(TalantId.SpecialEx);

        AnvilStormMaxKillsForCharge = AnvilStormLevel > 0 ? (int)StatsRaw.GetValue("AnvilStormMaxKillsForCharge", AnvilStormLevel - 1) : 0;
        AnvilStormRadius = AnvilStormLevel > 0 ? StatsRaw.GetValue("AnvilStormRadius", AnvilStormLevel - 1) : 0.0f;
        AnvilDamageFactor = AnvilStormLevel > 0 ? StatsRaw.GetValue("AnvilDamageFactor", AnvilStormLevel - 1) : 0.0f;
        AnvilsAmount = AnvilStormLevel > 0 ? (int)StatsRaw.GetValue("AnvilsAmount", AnvilStormLevel - 1) : 0;
        AnvilsFallDuration = AnvilStormLevel > 0 ? StatsRaw.GetValue("AnvilsFallDuration", AnvilStormLevel - 1) : 0.0f;
        AnvilStormStunTime = AnvilStormLevel > 0 ? StatsRaw.GetValue("AnvilStormStunTime", AnvilStormLevel - 1) : 0.0f;

        //change blockChance and blockAmount
        statsValuesBase[(int)StatId.BlockChance] *= Passive6BlockChance;
        // Block amount gets the flat Passive6 bonus after block chance was scaled. With the
        // passives unlearned these steps and the AttackStun scaling change nothing (×1, +0).
        statsValuesBase[(int)StatId.BlockAmount] += Passive6BlockAmount;

        //change AttackStun
        statsValuesBase[(int)StatId.AttackStun] *= Passive7ChitChance;

        // Single entries, read whatever the talent levels are.
        ComboFinishAttackRate = StatsRaw.GetSingleValue("ComboFinishAttackRate");
        ComboFinishAttackDistance = StatsRaw.GetSingleValue("ComboFinishAttackDistance");
        ComboFinishKnockbackDistance = StatsRaw.GetSingleValue("ComboFinishKnockbackDistance");
        ComboFinishKnockbackTime = StatsRaw.GetSingleValue("ComboFinishKnockbackTime");
	}

    /// <summary>
    /// Only the six Viking talents have their own keys here; any other talent falls back to the
    /// base class.
    /// </summary>
    public override string TalantName(TalantId talantId)
    {
        switch (talantId)
        {
        case TalantId.Passive6:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_PASSIVE_6");
        case TalantId.Passive7:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_PASSIVE_7");
        case TalantId.Special1:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_SPECIAL_1");
        case TalantId.Special2:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_SPECIAL_2");
        case TalantId.Special3:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_SPECIAL_3");
        case TalantId.SpecialEx:
            return Localization.LocalizedString("UI_VIKING_TALENT_NAME_SPECIAL_EX");
        default:
            return base.TalantName(talantId);
        }
    }

    /// <summary>
    /// Same talent set as TalantName, using the description keys.
    /// </summary>
    public override string GetTalantDescription(TalantId talantId)
    {
        switch (talantId)
        {
        case TalantId.Passive6:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_PASSIVE_6");
        case TalantId.Passive7:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_PASSIVE_7");
        case TalantId.Special1:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_SPECIAL_1");
        case TalantId.Special2:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_SPECIAL_2");
        case TalantId.Special3:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_SPECIAL_3");
        case TalantId.SpecialEx:
            return Localization.LocalizedString("UI_VIKING_TALENT_DESC_SPECIAL_EX");
        default:
            return base.GetTalantDescription(talantId);
        }
    }

    /// <summary>
    /// Gives the localized stats-text mask for the same six talents; others use the base mask.
    /// </summary>
    protected override string getTalantStatsStringMask(TalantId talantId)
    {
        switch (talantId)
        {
        case TalantId.Passive6:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_PASSIVE_6");
        case TalantId.Passive7:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_PASSIVE_7");
        case TalantId.Special1:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_SPECIAL_1");
        case TalantId.Special2:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_SPECIAL_2");
        case TalantId.Special3:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_SPECIAL_3");
        case TalantId.SpecialEx:
            return Localization.LocalizedString("UI_VIKING_TALENT_STATS_SPECIAL_EX");
        default:
            return base.getTalantStatsStringMask(talantId);
        }
    }
}
