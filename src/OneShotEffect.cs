using Common.Operations;
using UnityEngine;

/// <summary>
/// Effect that plays once for LifeTime seconds, or until the operation in its parameters is
/// skipped, then ends that operation and frees itself. It faces the direction given in its
/// parameters by mirroring along x; subclasses that must not be mirrored override SetDirection.
/// </summary>
public class OneShotEffect : EffectPlayerBase
{
    public class EffectParams : EffectParamsBase
    {
        public readonly bool RightDirection;
        public readonly IExecutorOperationControl Control;

        public EffectParams(bool rightDirection)
        {
            RightDirection = rightDirection;
        }

        public EffectParams(bool rightDirection, IExecutorOperationControl control)
        {
            RightDirection = rightDirection;
            Control = control;
        }
    }

    public float LifeTime = 1f; //in seconds

    private IExecutorOperationControl control;
    private float time;
    private bool done;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        time = 0f;
        done = false;
        var effectParams = prms as EffectParams;
        control = effectParams != null ? effectParams.Control : null;
        SetDirection(effectParams == null || effectParams.RightDirection);
    }

    protected virtual void SetDirection(bool rightDirection)
    {
        var scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (rightDirection ? 1f : -1f);
        transform.localScale = scale;
    }

    protected virtual void Update()
    {
        if (done)
            return;

        time += Time.deltaTime;
        if (time >= LifeTime || (control != null && control.Skipped))
        {
            onEffectDone();
        }
    }

    protected override void onEffectDone()
    {
        done = true;
        if (control != null && !control.Finished)
        {
            control.OnOperationEnd();
        }
        base.onEffectDone();
    }
}
