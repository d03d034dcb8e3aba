using Common.Operations;

/// <summary>
/// Effect that plays until the operation in its parameters is skipped; it then ends that operation
/// and frees itself. Without an operation nothing keeps it, and it ends at once.
/// </summary>
public class LoopEffect : EffectPlayerBase
{
    public class LoopEffectParametrs : EffectParamsBase
    {
        public IExecutorOperationControl Control { get; set; }

        public LoopEffectParametrs()
        {
        }

        public LoopEffectParametrs(IExecutorOperationControl control)
        {
            Control = control;
        }
    }

    protected LoopEffectParametrs LoopParametrs;
    private bool done;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        LoopParametrs = prms as LoopEffectParametrs;
        done = false;
    }

    protected virtual void Update()
    {
        if (done)
            return;

        var control = LoopParametrs != null ? LoopParametrs.Control : null;
        if (control == null || control.Skipped)
        {
            done = true;
            if (control != null && !control.Finished)
                control.OnOperationEnd();
            onEffectDone();
        }
    }
}
