/*
 * Flies an arrow from its spawn point straight toward a fixed target position along a shallow arc.
 * The arrow is mirrored when the target lies to the left. If it touches a hero on the way, it
 * deals damage, pins an attached-arrow effect to a bone of that hero when the damage lands, and
 * ends. If it reaches the target point without touching a hero, it leaves an attached arrow in the
 * ground there. The spawn position is read from the effect's transform when it is initialized.
 */
using UnityEngine;

public class GoblinArrowEffect : ParticlesEffectBase
{
    public AttachedArrowEffect AttachedArrow;
    public Transform arrowTransform;

    public class EffectParams: EffectPlayerBase.EffectParamsBase
    {
        public float damage;
        public bool isCritical;

        public Vector3  targetPosition;
        public float speed;
        public BaseUnitController sender;
        public EffectParams(float damage_, bool isCritical_,
                            Vector3 targetPosition_, float speed_, BaseUnitController sender_)
        {
            damage = damage_;
            isCritical = isCritical_;
            targetPosition = targetPosition_;
            speed = speed_;
            sender = sender_;
        }
    };

    private GoblinArrowEffect.EffectParams effectParams;

    protected float flyingDirectionSign;
    private Vector3  targetOffsetFull;     // смещение от начала стрелки до цели
    private Vector3 targetOffsetCurrent;   // from current position to target
    private float targetDistanceFull;
    public override void AddToCache()
    {
        base.AddToCache();
        // The attached-arrow prefab is cached together with this effect, because both hits and
        // misses spawn it.
        AttachedArrow.AddToCache();
    }
    protected override void InitializeInternal(EffectPlayerBase.EffectParamsBase prms)
    {
        effectParams = prms as GoblinArrowEffect.EffectParams;
       

        targetOffsetFull = effectParams.targetPosition - currentPosition;
        // Only the x sign of the offset decides facing. A target straight above or below counts as
        // right-facing.
        if (arrowTransform && targetOffsetFull.x < 0)
        {
            flyingDirectionSign = -1;
            arrowTransform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 0, 1));
        }
        else
        {
            flyingDirectionSign = 1;
            if (arrowTransform) arrowTransform.rotation = Quaternion.identity;
        }
        targetOffsetCurrent = targetOffsetFull;
        targetDistanceFull = targetOffsetFull.magnitude;
        if(RootSystem != null) RootSystem.Play();
    }

    Vector3 currentPosition
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }



    /// <summary>
    /// Moves the arrow by speed × deltaTime along the remaining offset. When less than one step is
    /// left, it snaps to the target and marks the flight as finished.
    /// </summary>
    protected virtual void Update() 
    {
        var direction = targetOffsetCurrent;
        direction.Normalize();

        var endTarget = false;
        var moveDistance = effectParams.speed * Time.deltaTime;

        if ( targetOffsetCurrent.sqrMagnitude < moveDistance * moveDistance )  // последние шаги
        {
            endTarget = true;
            moveDistance = Mathf.Sqrt(targetOffsetCurrent.sqrMagnitude);
            targetOffsetCurrent = Vector3.zero;

        }
        else
        {
            targetOffsetCurrent -= direction * moveDistance;
        }

        var distance = targetOffsetCurrent.magnitude;

        // The factor runs from 0 at launch to -1 at the target. The tilt goes from +30° through 0°
        // to -30° (mirrored for left flights), and the height goes 0 → 1 → 0, peaking halfway.
        var factor = (distance - targetDistanceFull) / targetDistanceFull;

        var arrowAngle = flyingDirectionSign * Mathf.Cos(factor * Mathf.PI) * 30f;
        var heightOffset = -Mathf.Sin(factor * Mathf.PI);

        Quaternion newRotation = Quaternion.AngleAxis(arrowAngle, new Vector3(0, 0, 1));

        transform.rotation = newRotation;

        // The position is rebuilt from the target each frame, so the arc height is added on top of
        // the straight-line path and never builds up over frames.
        currentPosition =  effectParams.targetPosition - targetOffsetCurrent + Vector3.up * heightOffset;

        if (endTarget)
        {
            InstanceArrowInGroundEffect();
            onEffectDone();
        }
    }

    /// <summary>
    /// Only colliders carrying a BaseHeroController react. The arrow ends on any such hero, even
    /// when the damage it returns is 0.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        BaseHeroController hero = other.gameObject.GetComponent<BaseHeroController>();
        if (hero != null)
        {
            if(hero.ReceiveDamage(
                   BaseUnitController.DamageType.Physical, 
                   effectParams.damage,
                   effectParams.isCritical,
                   effectParams.sender,
                   BaseUnitController.DamageAttackType.BaseAttack) > 0)
            {
                ApplyDamage(hero);
            }
                
            onEffectDone();
        }
    }

    /// <summary>
    /// Nothing attaches if the target returns no bone for the arrow's current position. The same
    /// operation handle is given to the effect and to the target's arrow attacher.
    /// </summary>
    protected virtual void ApplyDamage(BaseUnitController target)
    {
        UnityBone.Bone boneForArrow =target.GetBoneToAttachArrow(transform.position);
        if(boneForArrow)
        {
            
            var control = Common.Operations.OperationsManager.GetNew();
            EffectsManager.PlayEffect(AttachedArrow, boneForArrow.transform.position, new AttachedArrowEffect.EffectParams(boneForArrow, transform.rotation, flyingDirectionSign, control));
            target.AttachArrow(control, ArrowAttacher.ArrowGroup.Usual);
        }
    }

    /// <summary>
    /// For a left flight, the rotation is turned a further 180° and the sign passed is always 1.
    /// This differs from a hero hit, which passes the raw rotation and the flight sign.
    /// </summary>
    void InstanceArrowInGroundEffect()
    {
        Quaternion rotate = transform.rotation;
        if (flyingDirectionSign < 0)
        {
            rotate *= Quaternion.AngleAxis(180, Vector3.forward);
        }

        

        EffectsManager.PlayEffect(AttachedArrow, effectParams.targetPosition, new AttachedArrowEffect.EffectParams(null, rotate, 1f, null));
    }
    protected override void onEffectDone()
    {
        if (RootSystem != null) RootSystem.Stop();
        base.onEffectDone();
    }
}
