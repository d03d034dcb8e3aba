namespace MainMenu.Inventory
{
    /// <summary>
    /// Supplies the hero a menu view shows. Hash changes whenever the hero's look may have changed,
    /// so views reapply the hero only when it differs from the one they cached.
    /// </summary>
    public interface IHeroStatsProvider
    {
        HeroStats Hero { get; }

        int Hash { get; }
    }
}
