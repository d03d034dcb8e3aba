/*
 * Sticks an electric arrow onto a bone and, DetonationTime seconds later, calls down a
 * LightningFromHeavenEffect at the arrow's position. The lightning carries the stored damage,
 * sender, target and slowdown settings. After spawning the lightning, it starts the inherited
 * DestroyOnAlpha coroutine. The attachment itself is handled by AttachedArrowEffect, which
 * receives the bone, rotation, flying direction and operation handle.
 */
using System.Collections;
using Common.Operations;
using UnityEngine;

public class ElectricStickArrowEffect : AttachedArrowEffect
{
    public LightningFromHeavenEffect LightningEffect;
    public float DetonationTime = 0.5f;

    private ElectriStickArrowParametrs parametrs;

    public override void AddToCache()
    {
        base.AddToCache();
        LightningEffect.AddToCache();
    }
    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        parametrs = (ElectriStickArrowParametrs)prms;
        // Parameters are stored before the coroutine starts, because with a zero or negative
        // DetonationTime the strike runs inside this StartCoroutine call.
        StartCoroutine(WaitStartLighting(DetonationTime));
    }

    private IEnumerator WaitStartLighting(float timer)
    {
        // Counts down by frame time, so the strike comes on the first frame after DetonationTime
        // has elapsed.
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return 0;
        }
        // The lightning is always cast with a radius of 2.
        const float radius = 2.0f;
        EffectsManager.PlayEffect(LightningEffect, transform.position,
                                  new LightningFromHeavenEffect.LightningFromHeavenParametrs(true, parametrs.Damage,
                                                                                               parametrs.Sender, 
                                                                                               parametrs.Target,
                                                                                               radius, 
                                                                                               parametrs.SlowDownTime,
                                                                                               parametrs.SlowDownSpeedPenalty, 
                                                                                               parametrs.SlowDownAttackPenalty 
                                                                                               ));
        StartCoroutine(DestroyOnAlpha());
    }

    /// <summary>
    /// Extends the attached-arrow parameters with the lightning damage, sender, target and slowdown
    /// settings.
    /// </summary>
    public class ElectriStickArrowParametrs : EffectParams
    {
        public readonly float Damage;
        public readonly BaseUnitController Sender;
        public readonly BaseUnitController Target;

        public readonly float Radius;
        public readonly float SlowDownTime;
        public readonly float SlowDownSpeedPenalty;
        public readonly float SlowDownAttackPenalty;


        public ElectriStickArrowParametrs(float damage, 
            BaseUnitController sender, 
            BaseUnitController target, 
            UnityBone.Bone parent, 
            Quaternion rotation,
            float flyingDirection, 
            IExecutorOperationControl control, 
            float radius, 
            float slowDownTime,
            float slowDownSpeedPenalty,
            float slowDownAttackPenalty) : base(parent, rotation, flyingDirection, control)
        {
            Damage = damage;
            Sender = sender;
            Target = target;
            Radius = radius;
            SlowDownTime = slowDownTime;
            SlowDownSpeedPenalty = slowDownSpeedPenalty;
            SlowDownAttackPenalty = slowDownAttackPenalty;
        }

    }
}
