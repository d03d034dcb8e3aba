/*
 * Shows a single fraction as a percentage with one decimal, e.g. 0.125 becomes "12.5 %".
 */
using System;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class PercentHeroStatSimple : HeroStatSimple
    {
        protected override float Eps
        {
            get { return 0.0001f; }
        }

        protected override string GetTextValue(float rawValue)
        {
            return String.Format("{0:F1} %", rawValue * 100);
        }

    }
}
