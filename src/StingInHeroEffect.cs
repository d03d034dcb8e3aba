/*
 * Adds a timer and a check on the sender to the attached-arrow effect. FixedUpdate counts time.
 * Once LifeTime is exceeded or the sender is missing or dead, it ends the operation and starts the
 * base's alpha fade-out. The fading flag makes this happen only once.
 */
using Common.Operations;
using UnityEngine;

/// <summary>
/// Horsefly sting stuck in a hero: it stays while its life drain lasts (LifeTime from the
/// parameters) and fades out early when the horsefly dies.
/// </summary>
public class StingInHeroEffect : AttachedArrowEffect
{
    public class StingInHeroEffectParams : EffectParams
    {
        public readonly BaseUnitController Sender;
        public readonly float LifeTime;

        public StingInHeroEffectParams(UnityBone.Bone parent, Quaternion rotation, float flyingDirectionSign,
                                       IExecutorOperationControl executorOperationControl, BaseUnitController sender, float lifeTime)
            : base(parent, rotation, flyingDirectionSign, executorOperationControl)
        {
            Sender = sender;
            LifeTime = lifeTime;
        }
    }

    private StingInHeroEffectParams stingParametrs;
    private float time;
    private bool fading;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        // Cast after the base has read the params, so any other params type throws here. time and
        // fading are reset so a reused instance starts over.
        stingParametrs = (StingInHeroEffectParams)prms;
        time = 0f;
        fading = false;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fading)
            return;
        // If the operation is already finished elsewhere, the timer stops and this effect starts
        // no fade of its own.
        if (stingParametrs.ExecutorOperationControl != null && stingParametrs.ExecutorOperationControl.Finished)
            return;

        time += Time.deltaTime;
        // The comparison is strictly greater. For example, with LifeTime 3 the fade starts on the
        // first fixed step after 3 seconds have passed.
        if (time > stingParametrs.LifeTime || !stingParametrs.Sender || stingParametrs.Sender.IsDead())
        {
            fading = true;
            if (stingParametrs.ExecutorOperationControl != null)
                stingParametrs.ExecutorOperationControl.OnOperationEnd();
            StartCoroutine(DestroyOnAlpha());
        }
    }
}
