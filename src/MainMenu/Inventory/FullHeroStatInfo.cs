/*
 * Stat comparison panel that sets each HeroStat row from two HeroStats: the active hero and the
 * second set held in dummyStats. UpdateInfo stores both and refreshes the rows. Show refreshes
 * again from the stored pair, so nothing changes on screen until UpdateInfo has supplied both.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class FullHeroStatInfo : MonoBehaviourExt
    {
        private HeroStats activeHero;
        private HeroStats dummyStats;

        public GameObject Root;

        public HeroStat CP;
        public HeroStat Health;
        public AttackStat AttackPower;

        public HeroStat MoveSpeed;
        public HeroStat AttackSpeed;

        public HeroStat Defence;
        public HeroStat MagicDefence;

        public HeroStat CritChance;
        public HeroStat CritPower;

        public HeroStat BlockChance;
        public HeroStat BlockAmount;
        public HeroStat DodgeChance;

        public bool IsShow
        {
            get { return Root.activeSelf; }
        }

        public void Show()
        {
            // Show does nothing while PopupWindowManager.BlockInfoPopups is set.
            if (PopupWindowManager.BlockInfoPopups)
                return;

            Root.SetActive(true);
            RefreshStat();
        }

        public void Hide()
        {
            Root.SetActive(false);
        }

        public void CloseButtonClick()
        {
            Hide();
        }

        public void UpdateInfo(HeroStats activeHero, HeroStats dummyStats)
        {
            this.activeHero = activeHero;
            this.dummyStats = dummyStats;
            RefreshStat();
        }

        private void RefreshStat()
        {
            // Without both heroes, the rows keep whatever they showed last.
            if (activeHero == null || dummyStats == null)
                return;

            CP.SetValue(activeHero.CombatPoints, dummyStats.CombatPoints);

            Health.SetValue(activeHero.StatValue(StatsDB.StatId.Health), dummyStats.StatValue(StatsDB.StatId.Health));

            // For each hero, the attack range runs from AttackPower as the minimum to AttackPower
            // plus AttackBonus as the maximum; for example, 100 and 40 give 100–140.
            float activeAttackMin = activeHero.StatValue(StatsDB.StatId.AttackPower);
            float activeAttackBonus = activeHero.StatValue(StatsDB.StatId.AttackBonus);
            float dummyAttackMin = dummyStats.StatValue(StatsDB.StatId.AttackPower);
            float dummyAttackBonus = dummyStats.StatValue(StatsDB.StatId.AttackBonus);
            AttackPower.SetValue(activeAttackMin, activeAttackMin + activeAttackBonus, dummyAttackMin, dummyAttackMin + dummyAttackBonus);

            MoveSpeed.SetValue(activeHero.StatValue(StatsDB.StatId.MoveSpeed), dummyStats.StatValue(StatsDB.StatId.MoveSpeed));
            AttackSpeed.SetValue(activeHero.StatValue(StatsDB.StatId.AttackSpeed), dummyStats.StatValue(StatsDB.StatId.AttackSpeed));

            Defence.SetValue(activeHero.StatValue(StatsDB.StatId.Defence), dummyStats.StatValue(StatsDB.StatId.Defence));
            MagicDefence.SetValue(activeHero.StatValue(StatsDB.StatId.MagicDefence), dummyStats.StatValue(StatsDB.StatId.MagicDefence));

            // The crit, block and dodge chance rows get one minus the stat value, so a stored 0.8
            // shows as 0.2.
            CritChance.SetValue(1f - activeHero.StatValue(StatsDB.StatId.CritChance), 1f - dummyStats.StatValue(StatsDB.StatId.CritChance));
            // The CritPower row is fed from the CritRate stat.
            CritPower.SetValue(activeHero.StatValue(StatsDB.StatId.CritRate), dummyStats.StatValue(StatsDB.StatId.CritRate));

            BlockChance.SetValue(1f - activeHero.StatValue(StatsDB.StatId.BlockChance), 1f - dummyStats.StatValue(StatsDB.StatId.BlockChance));
            BlockAmount.SetValue(activeHero.StatValue(StatsDB.StatId.BlockAmount), dummyStats.StatValue(StatsDB.StatId.BlockAmount));
            DodgeChance.SetValue(1f - activeHero.StatValue(StatsDB.StatId.DodgeChance), 1f - dummyStats.StatValue(StatsDB.StatId.DodgeChance));
        }
    }
}
