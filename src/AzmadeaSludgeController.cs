/*
 * Runs a sludge enemy that can be sent walking to a point under script control, with its AI and
 * collider switched off. Each Update waits for the unit to come within 1 unit of the point, then
 * stops it, ends the walk animation and raises OnTargetReachedHandler. Hits never interrupt it,
 * knockback does nothing, no arrows attach to it, and it is never invulnerable. CancelWalk hands
 * control back to the AI, and both death paths call it.
 */
using UnityEngine;
using System;

public class AzmadeaSludgeController : BaseEnemyController
{
    private bool isWalkingToTarget = false;
    private bool isMove = false;
    private Vector3 targetPosition;

    public event Action OnTargetReachedHandler;

    /// <summary>
    /// True only during a scripted walk and only while the unit is less than 1 unit from the stored
    /// target.
    /// </summary>
    public bool TargetAchieved { get { return isWalkingToTarget && Vector3.Distance(Position, targetPosition) < 1f; } }

    protected override bool InterruptByHit()
    {
        return false;
    }

    public override bool isInvulnerable()
    {
        return false;
    }

    protected override void Update()
    {
        base.Update();
        // Arrival is not checked while the unit is dead, while no game is loaded, or while the
        // game is paused.
        if (IsDead() || GameLoader.Game == null || GameLoader.Game.IsPaused()) return;
        if (isMove)
        {
            if (TargetAchieved)
            {
                // Stops the navigator first, so the unit does not drift past the point after the
                // event fires.
                CancelMovement();

                isMove = false;
                BodyAnimator.Walking = false;
                OnTargetReached();
            }
        }
    }

    public override void KnockbackTo(BaseUnitController sender, Vector3 targetPosition, float targetTime)
    {

    }

    protected override bool CheckBoneForAttachArrow(UnityBone.Bone bone)
    {
        return false;
    }

    protected override UnitStats CreateUnitStats(int level)
    {
        return new AzmadeaSludgeStats(level);
    }

    public override void onDie()
    {
        CancelWalk();
        base.onDie();
    }

    /// <summary>
    /// Disables the collider and the AI before setting the navigator destination, so normal
    /// targeting does not override the scripted path.
    /// </summary>
    public void WalkToPoisiton(Vector3 position)
    {
        SetColliderEnabled(false);
        targetPosition = position;
        isWalkingToTarget = true;
        IsAIEnabled = false;

        isMove = true;
        navigator.SetDestination(position);
        Vector3 direction = Position - position;
        UpdateTargetDirection(direction);
        BodyAnimator.Walking = true;
    }

    /// <summary>
    /// Clears both walk flags, so Update stops checking for arrival, and gives control back to the
    /// AI.
    /// </summary>
    public void CancelWalk()
    {
        isWalkingToTarget = false;
        isMove = false;
        IsAIEnabled = true;
    }

    protected virtual void OnTargetReached()
    {
        if(OnTargetReachedHandler != null)
            OnTargetReachedHandler();
    }

    /// <summary>
    /// Sets health to zero and ends any scripted walk; it does not call onDie itself.
    /// </summary>
    public void DieImmediatly()
    {
        Health = 0;
        CancelWalk();
    }
}
