/*
 * Compares stats stored as fractions and shows both values and deltas as percentages, e.g. 0.125
 * as "12.5 %"; changes below 0.0001 count as none.
 */
using System;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class PersentHeroStat : HeroStat
    {
        protected override float Eps
        {
            get { return 0.0001f; }
        }

        protected override string GetTextValue(float rawValue)
        {
            return String.Format("{0:F1} %", rawValue*100);
        }

    }
}
