/*
 * Previews how equipping an item or upgrading a talent would change the active hero's health,
 * attack and combat points. Each UpdateStats overload builds DummyStats, which is either the
 * active hero itself or a dummy copy with the change applied. updateStats then gives each HeroStat
 * the active hero's value as base and the dummy's as new.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class HeroSummaryStatsInfo : MonoBehaviourExt
    {
        public HeroStats DummyStats { get; private set; }

        public HeroStat Health;
        public HeroStat Attack;
        public HeroStat CombatPoints;
        public FullHeroStatInfo FullHeroStatInfo;

        public void UpdateStats(EquipmentItem testItem, EquipmentSlot.SlotType slot)
        {
            if (testItem == null)
            {
                // Without a test item the preview is the active hero, so base and new match and
                // every HeroStat shows no change.
                DummyStats = PlayerInfo.ActiveHero;
            }
            else
            {
                DummyStats = PlayerInfo.Instance.GetDummyHeroInfo();
                DummyStats.Dummy_EquipItem(testItem, slot);
            }
            updateStats();
        }

        public void UpdateStats(HeroStats.TalantId testTalantId)
        {
            // TalantIdNone works like a null item and ends the talent preview.
            if (testTalantId == HeroStats.TalantIdNone)
            {
                DummyStats = PlayerInfo.ActiveHero;
            }
            else
            {
                DummyStats = PlayerInfo.Instance.GetDummyHeroInfo();
                DummyStats.Dummy_UpgradeTalant(testTalantId);
            }
            updateStats();
        }

        private void updateStats()
        {
            HeroStats heroInfo = PlayerInfo.ActiveHero;
            Health.SetValue(heroInfo.StatValue(StatsDB.StatId.Health), DummyStats.StatValue(StatsDB.StatId.Health));
            Attack.SetValue(heroInfo.AttackPoints, DummyStats.AttackPoints);
            CombatPoints.SetValue(heroInfo.CombatPoints, DummyStats.CombatPoints);
            // The full stat panel is optional and receives the same pair of heroes.
            if (FullHeroStatInfo != null)
                FullHeroStatInfo.UpdateInfo(PlayerInfo.ActiveHero, DummyStats);
        }
    }

}
