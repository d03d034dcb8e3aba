/*
 * Shield visual that follows a target transform each frame. It registers itself with its
 * ShieldUpStatus on Initialize, and TurnOff stops the following and ends the effect.
 */
using UnityEngine;

public class ShieldUpStatusEffect : EffectPlayerBase
{
	public class EffectParams: EffectParamsBase
	{
		public ShieldUpStatus statusObject;
		public Transform target;
		
		public EffectParams(ShieldUpStatus statusObject_, Transform target_)
		{
			statusObject = statusObject_;
			target = target_;
		}
	}
	
	Transform target;
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
		base.InitializeInternal (prms);
		
		// A direct cast, so parameters of another type throw InvalidCastException.
		var Prms = (EffectParams)prms;
		// Registering here lets the status reach the effect later and turn it off.
		Prms.statusObject.AttachEffect(this);
		target = Prms.target;
	}
	
	protected void Update()
	{
		if (target!=null)
		{
			transform.position = target.position;
		}
	}
	
	public void TurnOff()
	{
		// Clearing the target first stops Update from moving the effect during the end-of-frame
		// wait before release.
		target = null;
		onEffectDone();
	}
}
