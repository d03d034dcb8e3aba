using Common.Operations;
using UnityEngine;

/// <summary>
/// Smoke rising from one of Azmadea's holes while she dies; it follows its bone until the operation
/// is skipped.
/// </summary>
public class AzmadeaDeathSmokeEffect : LoopEffect
{
    public class AzmadeaDeathSmokeEffectparametrs : LoopEffectParametrs
    {
        public readonly Transform Pivot;

        public AzmadeaDeathSmokeEffectparametrs(Transform pivot, IExecutorOperationControl control) : base(control)
        {
            Pivot = pivot;
        }
    }

    private AzmadeaDeathSmokeEffectparametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        parametrs = (AzmadeaDeathSmokeEffectparametrs)prms;
    }

    protected override void Update()
    {
        base.Update();
        if (parametrs.Pivot)
        {
            transform.position = parametrs.Pivot.position;
            transform.rotation = parametrs.Pivot.rotation;
        }
    }
}
