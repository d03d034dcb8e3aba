/*
 * Looping stun effect parented to a given transform at a local offset, with identity local
 * rotation and unit scale. onEffectDone unparents it before the base release.
 */
using Common.Operations;
using UnityEngine;

public class StunStartEffect : LoopEffect
{
	public class StunStartEffectPrametrs: LoopEffectParametrs
    {
        public readonly Transform Root;
        public readonly Vector3 Offset;

        public StunStartEffectPrametrs(IExecutorOperationControl control, Transform root, Vector3 offset):base(control)
        { Root = root; Offset = offset; }
    }

    private StunStartEffectPrametrs parametrs;
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
		base.InitializeInternal (prms);
		parametrs = (StunStartEffectPrametrs)prms;
		
		// Parenting makes the effect move with the root. The local values are set after parenting
		// so they are measured in the root's space.
		transform.parent = parametrs.Root;
		transform.localPosition = parametrs.Offset;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
	
	protected override void onEffectDone()
	{
		// Unparenting first keeps the freed effect from moving with the root, or from being
		// destroyed along with it.
		transform.parent = null;
		base.onEffectDone();
	}
}
