/*
 * Arrow stuck in a hero. It counts fixed-update time up to LifeTime, then reports its operation's
 * end and starts the alpha fade-out from AttachedArrowEffect.
 */
using UnityEngine;

public class ArrowInHeroEffect : AttachedArrowEffect
{
	private float time = 0;
	
	public float LifeTime = 1; //in seconds
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
		base.InitializeInternal (prms);
		// Reset on every Initialize, so an instance that is initialized again starts its countdown
		// from zero.
		time = 0;
	}
	
	protected override void FixedUpdate ()
	{
		base.FixedUpdate();
		if (Parametrs.ExecutorOperationControl != null && Parametrs.ExecutorOperationControl.Finished)
		    return;
		
		// With LifeTime 1, the fade starts on the first tick after one second has built up.
		if (time > LifeTime)
		{
			if (Parametrs.ExecutorOperationControl != null)
				Parametrs.ExecutorOperationControl.OnOperationEnd();
			StartCoroutine(DestroyOnAlpha());
		}
		else
			time += Time.deltaTime;
	}	
}
