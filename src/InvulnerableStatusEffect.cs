/*
 * Looping invulnerability effect sized to the target unit's capsule collider. onEffectDone zeroes
 * its scale before the base release.
 */
using UnityEngine;

public class InvulnerableStatusEffect : LoopEffect
{
	public class InvulnerableStatusEffectParameters : LoopEffectParametrs
	{
		public  BaseUnitController Target;
		public InvulnerableStatusEffectParameters(Common.Operations.IExecutorOperationControl control, BaseUnitController target):base(control)
		{
			Target = target;
		}
	}
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
		base.InitializeInternal (prms);
		// A direct cast, so parameters of another type throw InvalidCastException.
		var parameters = (InvulnerableStatusEffectParameters)prms;
		// Width is the capsule diameter and height its height. Example: radius 0.5 and height 2
		// give scale (1, 2, 1).
		transform.localScale = new Vector3(parameters.Target.GetComponent<CapsuleCollider>().radius*2, parameters.Target.GetComponent<CapsuleCollider>().height,1);
	}
	
	protected override void onEffectDone ()
	{
		// Zero scale hides the effect until a later Initialize sets it again.
		transform.localScale = Vector3.zero;
		base.onEffectDone();
	}
}
