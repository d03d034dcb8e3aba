/*
 * Supplies the active hero to inventory views and uses the player's active hero version as the
 * Hash that signals changes.
 */
namespace MainMenu.Inventory
{
    public class ActiveHeroStatsProvider : IHeroStatsProvider
    {
        public HeroStats Hero
        {
            get { return PlayerInfo.ActiveHero; }
        }

        public int Hash
        {
            get { return PlayerInfo.Instance.GetActiveHeroVersion(); }
        }
    }
}
