/*
 * Moves a standalone character with a NavMeshAgent. Goto sets the walk or run flags and speed,
 * then steers and updates facing each physics step until the character is close to the target.
 * CancelMovement then clears the flags and stops the agent. Facing is two-way only: the body
 * animator is rotated 0 or 180 degrees about y by the sign of x. Attach and Dettach do nothing.
 */
using System.Collections;
using UnityEngine;

public class CutsceneActorCharacter : CutsceneActorBase
{
    public BaseCharacterSkeletonAnimation BodyAnimator;

    public float MoveSpeed = 3;
    public float RunSpeed = 5;

    protected bool TurnedRight
    {
        get;
        private set;
    }

    UnityEngine.NavMeshAgent Navigator;


    protected override void Awake()
    {
        base.Awake();

        Navigator = GetComponent<UnityEngine.NavMeshAgent>();
        // -1 allows every NavMesh area.
        Navigator.areaMask = -1;

        TurnedRight = true;
    }

    public override void Attach()
    {

    }

    public override void Dettach()
    {

    }

    public IEnumerator Goto(Vector3 targetPosition, bool run = false)
    {
        BodyAnimator.Walking = true;
        if (run)
        {
            BodyAnimator.Running = true;
        }
        Navigator.speed = run ? RunSpeed : MoveSpeed;
        Navigator.SetDestination(targetPosition);

        while (true)
        {
            Vector3 targetOffset = targetPosition - transform.position;

            // A squared distance below 0.2 means within about 0.45 units of the target.
            if (targetOffset.sqrMagnitude < 0.2f)
            {
                break;
            }

            // Uses the agent's velocity while it moves, and falls back to the straight offset when
            // it is nearly still, as at the start before it accelerates.
            if (Navigator.velocity.sqrMagnitude > 0.2f)
            {
                UpdateDesiredDirection(Navigator.velocity);
            }
            else
            {
                UpdateDesiredDirection(targetOffset);
            }

            yield return new WaitForFixedUpdate();
        }

        CancelMovement();
    }

    public void CancelMovement()
    {
        BodyAnimator.Walking = false;
        BodyAnimator.Running = false;

        // Zero speed halts the agent even when ResetPath is skipped for lack of a path.
        Navigator.speed = 0.0f;
        if (Navigator.hasPath)
        {
            Navigator.ResetPath();
        }
    }

    public void LookAt(Vector3 targetPosition)
    {
        UpdateDesiredDirection(targetPosition - transform.position);
    }

    public void PlayCustomAnimation(string animationName, bool usePhase)
    {
        BodyAnimator.PlayCustomAnimation(animationName, usePhase);
    }

    public IEnumerator PlayCustomAnimationAndWait(string animationName, bool usePhase)
    {
        bool isDone = false;
        System.Action finishedCallback = () =>
        {
            isDone = true;
        };
        // Subscribed before starting the animation so its finish cannot be missed.
        BodyAnimator.CustomAnimationFinished += finishedCallback;
        BodyAnimator.PlayCustomAnimation(animationName, usePhase);
        while (!isDone)
        {
            yield return new WaitForFixedUpdate();
        }
        BodyAnimator.CustomAnimationFinished -= finishedCallback;
    }

    protected void UpdateDesiredDirection(Vector3 direction)
    {
        // Only positive x faces right; for example, direction (0, 0, 1) has x = 0 and turns the
        // body left.
        TurnedRight = direction.x > 0 ? true : false;
        BodyAnimator.transform.localRotation = TurnedRight ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0);
    }
}
