/*
 * Shows a speed multiplier with two decimals for both value and delta, e.g. 1.5 as "x 1.50".
 */
using UnityEngine;

namespace MainMenu.Inventory
{
	public class SpeedHeroStat : HeroStat
	{
		protected override float Eps
		{
			get { return 0.0001f; }
		}

		protected override string GetTextValue(float rawValue)
		{
		    return string.Format("x {0:F2}", rawValue);
		}
	}
}
