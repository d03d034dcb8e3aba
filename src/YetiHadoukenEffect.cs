/*
 * One-shot effect that moves onto a target transform every frame until it finishes. Finishing is
 * guarded, so base completion runs only once, whether reached through ImmediatelyDoneEffect or the
 * normal end. It also drops the target, so the following stops.
 */
using Gameplay.Scripts.EffectManager;
using UnityEngine;

public class YetiHadoukenEffect : OneShotEffect
{
	YetiHadoukenEffectParams parametrs;
	Transform target;
	bool effectDone;

	protected override void InitializeInternal(EffectPlayerBase.EffectParamsBase prms)
	{
		base.InitializeInternal(prms);
		this.parametrs = (YetiHadoukenEffectParams) prms;
		this.target = this.parametrs.Target;
		this.effectDone = false;
	}

	protected override void Update()
	{
		base.Update();
		if (target != null)
		{
			transform.position = target.position;
		}
	}

	protected override void onEffectDone()
	{
		if (effectDone)
		{
            return;
        }
		effectDone = true;
		target = null;
		base.onEffectDone();
	}
	
	public void ImmediatelyDoneEffect()
	{
		onEffectDone();
	}

	public class YetiHadoukenEffectParams : OneShotEffect.EffectParams
	{
		public readonly Transform Target;

		public YetiHadoukenEffectParams(bool rightDirection, Transform target) : base(rightDirection)
		{
			this.Target = target;
		}
	}
}
