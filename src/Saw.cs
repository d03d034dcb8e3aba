/*
 * A saw projectile that flies in a straight line from a local start point to an end point and
 * damages units it touches. Launch places the saw, converts the end point to world space once,
 * gives the rigidbody a constant velocity and activates the object. Update hides the saw as soon
 * as the end point lies behind its direction of travel. Trigger contacts are reduced to objects
 * that carry a BaseUnitController, and a hit that lands damage plays a sound and calls an
 * overridable display hook.
 */
using System.Collections.Generic;
using UnityEngine;


public class Saw : MonoBehaviourExt
{
    private Vector3 worldEndPosition;
    private float damage;
    private BaseUnitController sender;

    public Vector3 GlobalRotation;

    public bool IsWork { get; private set; }

    protected void Awake()
    {
        // The saw stays hidden until Launch activates it.
        gameObject.SetActive(false);
    }

    public void Launch(Vector3 localStartPostion, Vector3 localEndPosition, float speed, float damage, BaseUnitController sender)
    {
        IsWork = true;
        transform.localPosition = localStartPostion;
        // The end point is converted to world space before the rotation is set two lines below, so
        // the conversion uses whatever rotation and scale the saw has at this moment.
        worldEndPosition = transform.TransformPoint(localEndPosition);
        // The velocity is set only here, so the saw keeps this heading and speed for the whole
        // flight.
        GetComponent<Rigidbody>().velocity = (worldEndPosition - transform.position).normalized * speed;
        transform.rotation = Quaternion.Euler(GlobalRotation);
        this.damage = damage;
        this.sender = sender;
        gameObject.SetActive(true);
    }

    protected void Update()
    {
        if (!IsWork)
        {
            gameObject.SetActive(false);
            return;
        }

        // Projecting the direction to the end onto the velocity keeps only the sign of their dot
        // product, so the ratio goes negative once the end is behind the saw; for example, with
        // velocity (5,0,0) and the saw at x=11 past an end at x=10, the direction is (-1,0,0) and
        // the ratio is -1/5.
        var projectectedVelocity = Vector3.Project((worldEndPosition - transform.position).normalized, GetComponent<Rigidbody>().velocity.normalized);
        if (projectectedVelocity.x / GetComponent<Rigidbody>().velocity.x < 0)
        {
            IsWork = false;
            gameObject.SetActive(false);
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        var target = GetCorrectTarget(other.gameObject);
        if (target != null)
        {
            MakePointDamage(target);
        }
    }

    protected BaseUnitController GetCorrectTarget(GameObject rawTarget)
    {
        // A single object is wrapped in a list so it can go through the same filter as a group,
        // and only objects with a BaseUnitController pass.
        var targets = GetCorrectTargets(new List<GameObject> { rawTarget });
        return targets.Count > 0 ? targets[0] : null;
    }

    protected List<BaseUnitController> GetCorrectTargets(List<GameObject> rawTargets)
    {
        var result = new List<BaseUnitController>();
        
        foreach (var rawTarget in rawTargets)
        {
            var t = rawTarget.gameObject.GetComponent<BaseUnitController>();
            if (t != null)
            {
                result.Add(t);
            }
        }
        return result;
    }

    public GRAudioClip SawAttack;
    /// <summary>
    /// Returns the damage that was applied, or 0 when the target took none, in which case no sound
    /// or display follows.
    /// </summary>
    protected virtual float MakePointDamage(BaseUnitController target)
    {
        var result = ApplyDamage(target);
        if (result > 0)
        {
            PlaySoundEffect(SawAttack);
            DisplayPointDamage(target, result);
            return result;
        }
        return 0;
    }

    protected virtual void DisplayPointDamage(BaseUnitController target, float damageDealed)
    {
    }

    protected virtual float ApplyDamage(BaseUnitController target)
    {
        // Every hit is physical, counts as a Special1Attack and credits the unit passed to Launch.
        return target.ReceiveDamage(BaseUnitController.DamageType.Physical, damage, false, sender, BaseUnitController.DamageAttackType.Special1Attack);
    }
}
