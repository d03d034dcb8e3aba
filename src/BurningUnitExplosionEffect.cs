/*
 * Ends the explosion effect in the first frame in which RootSystem reports it is no longer alive.
 */
using UnityEngine;

public class BurningUnitExplosionEffect : ParticlesEffectBase
{
	
	protected void Update()
	{
		if (!RootSystem.IsAlive())
			onEffectDone();
	}
}
