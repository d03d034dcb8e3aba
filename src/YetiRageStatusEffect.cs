/*
 * Effect that keeps itself at a target's position every frame, used to show the yeti rage status
 * on its owner. TurnOff clears the target before finishing, so the effect stops following and
 * ends.
 */
using Gameplay.Scripts.EffectManager;
using UnityEngine;

public class YetiRageStatusEffect : EffectPlayerBase {

    Transform target;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        var p = (EffectParams)prms;
        this.target = p.target;
    }

    protected void Update()
    {
        if (target != null)
        {
            this.transform.position = target.position;
        }
    }

    public void TurnOff()
    {
        target = null;
        onEffectDone();
    }

    public class EffectParams : EffectParamsBase
    {
        public Transform target;
        public EffectParams(Transform target_)
        {
            this.target = target_;
        }
    }
}
