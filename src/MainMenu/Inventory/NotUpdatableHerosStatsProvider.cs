/*
 * Wraps a fixed HeroStats given at construction. Its Hash is always 1, so an avatar applies it
 * once and never again on later changes.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class NotUpdatableHerosStatsProvider : IHeroStatsProvider
    {
        public NotUpdatableHerosStatsProvider(HeroStats heroStats)
        {
            Hero = heroStats;
        }

        public HeroStats Hero { get; private set; }

        public int Hash
        {
            get { return 1; }
        }
    }
}
