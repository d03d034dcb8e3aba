/*
 * Particle effect for the troll's net. It first rides on a bone of the thrower, then, once
 * detached, flies in a straight line toward a saved point. While in flight it checks every hero
 * each frame and immobilizes all those within the radius. It stops on a catch or once it has
 * travelled past the target distance, then lets its particles fade. The bone is activated while
 * the net is attached, and deactivated on detach or when the effect ends while still attached.
 */
using UnityBone;
using UnityEngine;

public class TrollHuntingNetBulletEffect : ParticlesEffectBase
{
    public class TrollHuntingNetBulletEffectParameters : EffectParamsBase
    {
        public readonly TrollEnemyController Sender;
        public readonly Bone ParentBone;
        public readonly float BulletSpeed;
        public readonly float ImmobilizeRadius;
        public readonly float ImmobilizeDuration;

        public TrollHuntingNetBulletEffectParameters(TrollEnemyController sender, Bone parentBone, float bulletSpeed, float immobilizeRadius, float immobilizeDuration)
        {
            Sender = sender;
            ParentBone = parentBone;
            BulletSpeed = bulletSpeed;
            ImmobilizeRadius = immobilizeRadius;
            ImmobilizeDuration = immobilizeDuration;
        }
    }

    public TrollHuntingNetStatusEffect NetStatusEffect;
    private TrollHuntingNetBulletEffectParameters EffectParameters;
    private bool IsAttachedToParentBone;
    private Vector3 TargetPosition;
    private Vector3 StartPosition;

    public override void AddToCache()
    {
        base.AddToCache();
        // Also caches the loop effect that caught heroes display.
        NetStatusEffect.AddToCache();
    }

    public void CancellEffect()
    {
        // Fades the particles over 0.1 s. Update stops doing any work once stopping has begun.
        StopParticles(0.1f);
    }

    public void DetachFromParentBone(Vector3 targetPosition)
    {
        IsAttachedToParentBone = false;
        if (EffectParameters.ParentBone)
            EffectParameters.ParentBone.Activate(false);
        StartPosition = transform.position;
        TargetPosition = targetPosition;
        // The velocity is set only once, so the net flies straight at constant speed.
        GetComponent<Rigidbody>().velocity = (targetPosition - transform.position).normalized * EffectParameters.BulletSpeed;
    }

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        base.InitializeInternal(prms);
        EffectParameters = (TrollHuntingNetBulletEffectParameters) prms;
        EffectParameters.ParentBone.Activate(true);
        IsAttachedToParentBone = true;
        // Snaps to the bone at once so the first frame is not drawn at the spawn position.
        UpdateTransformFromParentBone();
    }

    private void UpdateTransformFromParentBone()
    {
        if (EffectParameters.ParentBone)
        {
            transform.position = EffectParameters.ParentBone.transform.position;
            transform.rotation = EffectParameters.ParentBone.transform.rotation;
        }
    }

    protected override void onEffectDone()
    {
        if (IsAttachedToParentBone && EffectParameters.ParentBone)
            EffectParameters.ParentBone.Activate(false);
        base.onEffectDone();
    }

    protected void Update()
    {
        // After stopping begins there is no more following or catching, which keeps the status
        // from being attached again.
        if (StopParticlesStart) return;
        if (IsAttachedToParentBone)
        {
            UpdateTransformFromParentBone();
            return;
        }
        var catchedTargets = TryCatchTargets();
        if (!catchedTargets)
        {
            // Both distances are measured from the release point and squared. For example, with
            // the start at x=0 and the target at x=6, the limit is 36; at x=6.1 the current value
            // is 37.21, so the net stops.
            var targetMagnituted = (TargetPosition - StartPosition).sqrMagnitude;
            var currentMagnituted = (transform.position - StartPosition).sqrMagnitude;
            catchedTargets = currentMagnituted > targetMagnituted;
        }
        if (catchedTargets)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            // Halts the net where it is and fades the particles over one second.
            StopParticles(1.0f);
        }
    }

    private bool TryCatchTargets()
    {
        var result = false;
        foreach (BaseHeroController hero in GameLoader.Game.AllHeroes)
        {
            if ((hero.Position - transform.position).sqrMagnitude < EffectParameters.ImmobilizeRadius * EffectParameters.ImmobilizeRadius)
            {
                // Every hero in range gets a status, so one net can catch several heroes at once.
                // A hero who is already netted keeps a single status, as the status's merge rule
                // decides.
                hero.StatusesContainer.AttachStatus(new TrollHuntingNetStatus(EffectParameters.ImmobilizeDuration, hero, NetStatusEffect));
                result = true;
            }
        }
        return result;
    }
}
