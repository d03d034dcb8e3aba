/*
 * A looping effect that follows a pivot transform. Each frame it copies the pivot's world position
 * once the base update has run, and it stays where it is after the pivot is gone.
 */
using UnityEngine;

public class GolemElectricDeathEffect : LoopEffect
{
    public class EffectParams : LoopEffect.LoopEffectParametrs
    {
        public Transform Pivot;

        public EffectParams(Common.Operations.IExecutorOperationControl control, Transform pivot) : base(control)
        {
            Pivot = pivot;
        }
    }

    private EffectParams Params;

    protected override void InitializeInternal(EffectPlayerBase.EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // The cast requires PlayEffect to be given EffectParams. GolemEnemyController passes the
        // DeathFx bone as the pivot.
        Params = (EffectParams)prms;
    }

    protected override void Update()
    {
        base.Update();
        if (Params.Pivot)
        {
            transform.position = Params.Pivot.position;
        }
    }
}
