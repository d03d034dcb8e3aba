/*
 * Shows a single speed multiplier with two decimals, e.g. 1.5 as "x 1.50".
 */
using UnityEngine;

namespace MainMenu.Inventory
{
	public class SpeedHeroStatSimple : HeroStatSimple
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
