/*
 * Single-hero stat sheet: UpdateInfo writes one HeroStats into HeroStatSimple rows and an
 * AttackStatSimple range, using the same conversions as the comparison panel.
 */
using UnityEngine;

namespace MainMenu.Inventory
{
    public class FullHeroStatsSimple : MonoBehaviourExt
    {
        public HeroStatSimple Level;

        public HeroStatSimple CP;
        public HeroStatSimple Health;
        public AttackStatSimple AttackPower;

        public HeroStatSimple MoveSpeed;
        public HeroStatSimple AttackSpeed;

        public HeroStatSimple Defence;
        public HeroStatSimple MagicDefence;

        public HeroStatSimple CritChance;
        public HeroStatSimple CritPower;

        public HeroStatSimple BlockChance;
        public HeroStatSimple BlockAmount;
        public HeroStatSimple DodgeChance;

        /// <summary>
        /// Passing null throws on the first access to stats.
        /// </summary>
        public void UpdateInfo(HeroStats stats)
        {
            // The level is stored zero-based and shown plus one.
            Level.SetValue(stats.Level + 1);

            CP.SetValue(stats.CombatPoints);

            Health.SetValue(stats.StatValue(StatsDB.StatId.Health));

            // Attack shows a range from AttackPower to AttackPower plus AttackBonus.
            float activeAttackMin = stats.StatValue(StatsDB.StatId.AttackPower);
            float activeAttackBonus = stats.StatValue(StatsDB.StatId.AttackBonus);

            AttackPower.SetValue(activeAttackMin, activeAttackMin + activeAttackBonus);

            MoveSpeed.SetValue(stats.StatValue(StatsDB.StatId.MoveSpeed));
            AttackSpeed.SetValue(stats.StatValue(StatsDB.StatId.AttackSpeed));

            Defence.SetValue(stats.StatValue(StatsDB.StatId.Defence));
            MagicDefence.SetValue(stats.StatValue(StatsDB.StatId.MagicDefence));

            // Chance stats are shown as one minus the stored value, and CritPower reads the
            // CritRate stat.
            CritChance.SetValue(1f - stats.StatValue(StatsDB.StatId.CritChance));
            CritPower.SetValue(stats.StatValue(StatsDB.StatId.CritRate));

            BlockChance.SetValue(1f - stats.StatValue(StatsDB.StatId.BlockChance));
            BlockAmount.SetValue(stats.StatValue(StatsDB.StatId.BlockAmount));
            DodgeChance.SetValue(1f - stats.StatValue(StatsDB.StatId.DodgeChance));
        }
    }
}
