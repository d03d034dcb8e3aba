/// <summary>
/// Put on a henchman for the whole mission: a borrowed hero fights at half damage, so the
/// player's own hero stays the main fighter.
/// </summary>
public class HenchmanDebuffStatus : CharacterStatusStatsModifier
{
    private const string StatusTag = "henchmanDebuff";
    private const float DamageFactor = 0.5f;

    public HenchmanDebuffStatus() : base(-1f)
    {
        Tag = StatusTag;
        modifiers.Add(StatsDB.StatId.AttackPower, new StatsDB.StatModifier(0f, DamageFactor));
        modifiers.Add(StatsDB.StatId.AttackBonus, new StatsDB.StatModifier(0f, DamageFactor));
    }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == StatusTag)
        {
            removeOld = false;
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }
}
