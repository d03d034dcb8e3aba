/*
 * Shaman variant that reports itself as a miniboss and builds ShamanMinibossStats, keeping all
 * other shaman behavior.
 */
using Gameplay.Scripts.EffectManager;
using UnityEngine;

public class ShamanMinibossEnemyController : ShamanEnemyController
{
	protected override bool IsMiniBoss
	{
		get
		{
			return true;
		}
	}

	protected override UnitStats CreateUnitStats(int level)
	{
        return new ShamanMinibossStats(level);
	}
}
