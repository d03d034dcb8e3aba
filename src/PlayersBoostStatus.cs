/// <summary>
/// A boost bought for a mission (HeroStats.ScrollType): it multiplies one battle stat by the
/// boost's value from ItemsDB for the whole mission. Create returns null for boosts that change no
/// battle stat.
/// </summary>
public class PlayersBoostStatus : CharacterStatusStatsModifier
{
    public HeroStats.ScrollType BoostType { get; private set; }

    private PlayersBoostStatus(HeroStats.ScrollType boostType, StatsDB.StatId stat, float value)
        : base(-1f, stat, 0f, value)
    {
        BoostType = boostType;
        Tag = "boost" + boostType;
    }

    /// <summary>
    /// The hero may be null when the status only previews stats.
    /// </summary>
    public static PlayersBoostStatus Create(BaseHeroController hero, HeroStats.ScrollType boostType)
    {
        StatsDB.StatId stat;
        switch (boostType)
        {
            case HeroStats.ScrollType.PveHealth:
                stat = StatsDB.StatId.Health;
                break;
            case HeroStats.ScrollType.PveAttack:
                stat = StatsDB.StatId.AttackPower;
                break;
            case HeroStats.ScrollType.PveDefence:
                stat = StatsDB.StatId.Defence;
                break;
            case HeroStats.ScrollType.PveCrit:
                stat = StatsDB.StatId.CritChance;
                break;
            default:
                return null;
        }

        var boostInfo = ItemsDB.GetBoostInfo(boostType);
        if (boostInfo == null)
        {
            UnityEngine.Debug.LogError("No boost info for '" + boostType + "'!");
            return null;
        }
        return new PlayersBoostStatus(boostType, stat, boostInfo.Value);
    }

    /// <summary>
    /// One boost of a kind at a time.
    /// </summary>
    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == Tag)
        {
            removeOld = false;
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }
}
