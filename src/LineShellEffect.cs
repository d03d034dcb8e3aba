using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shell flying in a straight line (its Rigidbody carries it) from where it was played, to the
/// right or left at Speed, for at most MaxDistance. It hits units of one side as it touches them:
/// an explosive shell blows up on the first one and damages every such unit within
/// ExplosionRadius; any other shell damages up to MaxHitsCount units one by one, each next hit
/// dealing NextHitDamageRate of the previous.
/// </summary>
public abstract class LineShellEffect : EffectPlayerBase
{
    public class LineShellEffectParams : EffectParamsBase
    {
        public readonly BaseUnitController Sender;
        public readonly bool RightDirection;
        public readonly float Speed;
        public readonly bool IsCritical;
        public readonly float DamageMin;
        public readonly float DamageMax;
        public readonly BaseUnitController.DamageAttackType AttackType;
        public readonly int MaxHitsCount;
        public readonly float NextHitDamageRate;
        public readonly float MaxDistance;
        public readonly bool BlastOnEnemies;
        public readonly float ExplosionRadius;

        public LineShellEffectParams(BaseUnitController sender, bool rightDirection, float speed, bool isCritical,
                                     float damageMin, float damageMax, BaseUnitController.DamageAttackType attackType,
                                     int maxHitsCount, float nextHitDamageRate, float maxDistance,
                                     bool blastOnEnemies, float explosionRadius)
        {
            Sender = sender;
            RightDirection = rightDirection;
            Speed = speed;
            IsCritical = isCritical;
            DamageMin = damageMin;
            DamageMax = damageMax;
            AttackType = attackType;
            MaxHitsCount = maxHitsCount;
            NextHitDamageRate = nextHitDamageRate;
            MaxDistance = maxDistance;
            BlastOnEnemies = blastOnEnemies;
            ExplosionRadius = explosionRadius;
        }
    }

    protected LineShellEffectParams effectParams;
    protected Vector3 StartPosition;

    private readonly List<BaseUnitController> hitTargets = new List<BaseUnitController>();
    private float damageRate;
    private bool finished;

    protected abstract bool Explosively { get; }

    protected abstract BaseUnitController.DamageType GetTypeDamage();

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        effectParams = (LineShellEffectParams)prms;
        StartPosition = transform.position;
        hitTargets.Clear();
        damageRate = 1f;
        finished = false;

        var scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (effectParams.RightDirection ? 1f : -1f);
        transform.localScale = scale;

        GetComponent<Rigidbody>().velocity = (effectParams.RightDirection ? Vector3.right : Vector3.left) * effectParams.Speed;
    }

    protected virtual void Update()
    {
        if (finished)
            return;

        // At the end of its range an explosive shell blows up where it is, any other just ends.
        if ((transform.position - StartPosition).sqrMagnitude >= effectParams.MaxDistance * effectParams.MaxDistance)
        {
            if (Explosively)
                MakeExplosionDamage(transform.position);
            Finish();
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (finished)
            return;

        var target = GetTarget(other.gameObject);
        if (!target || target.IsDead() || hitTargets.Contains(target))
            return;

        if (Explosively)
        {
            MakeExplosionDamage(transform.position);
            Finish();
            return;
        }

        hitTargets.Add(target);
        MakePointDamage(target);
        damageRate *= effectParams.NextHitDamageRate;
        if (hitTargets.Count >= effectParams.MaxHitsCount)
        {
            Finish();
        }
    }

    /// <summary>
    /// Damages one unit and shows the hit; returns the damage dealt.
    /// </summary>
    protected virtual float MakePointDamage(BaseUnitController target)
    {
        var damageDealed = ApplyDamage(target);
        DisplayPointDamage(target, damageDealed);
        return damageDealed;
    }

    protected virtual float ApplyDamage(BaseUnitController target)
    {
        return target.ReceiveDamage(GetTypeDamage(), RollDamage(), effectParams.IsCritical, effectParams.Sender, effectParams.AttackType);
    }

    protected virtual void DisplayPointDamage(BaseUnitController target, float damageDealed)
    {
    }

    protected virtual void DisplayExplosionDamage(Vector3 worldPosition)
    {
    }

    protected void MakeExplosionDamage(Vector3 worldPosition)
    {
        if (effectParams.ExplosionRadius > 0f)
        {
            foreach (var collider in Physics.OverlapSphere(worldPosition, effectParams.ExplosionRadius))
            {
                var target = GetTarget(collider.gameObject);
                // A unit with several colliders is damaged once.
                if (target && !target.IsDead() && !hitTargets.Contains(target))
                {
                    hitTargets.Add(target);
                    ApplyDamage(target);
                }
            }
        }
        DisplayExplosionDamage(worldPosition);
    }

    private BaseUnitController GetTarget(GameObject targetObject)
    {
        return effectParams.BlastOnEnemies
            ? (BaseUnitController)targetObject.GetComponent<BaseEnemyController>()
            : targetObject.GetComponent<BaseHeroController>();
    }

    private float RollDamage()
    {
        var damage = effectParams.DamageMin < effectParams.DamageMax
            ? Random.Range(effectParams.DamageMin, effectParams.DamageMax)
            : effectParams.DamageMin;
        return damage * damageRate;
    }

    private void Finish()
    {
        finished = true;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        onEffectDone();
    }
}
