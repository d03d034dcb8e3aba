/*
 * Cutscene wrapper for an enemy unit. Awake takes the BaseEnemyController on this object as the
 * Unit. Attach turns its AI off before the base disables the collider, and Dettach turns the AI
 * back on. TeleportTo, GotoPoint and LookAt act through the enemy's own controller.
 */
using System.Collections;
using UnityEngine;

public class CutsceneActorEnemy : CutsceneActorBaseUnit
{   
    public BaseEnemyController Enemy
    {
        get
        {
            // Null when Unit is not a BaseEnemyController.
            return Unit as BaseEnemyController;
        }
        private set
        {
            Unit = value;
        }
    }

    
    protected override void Awake()
    {
        base.Awake();
        Enemy = GetComponent<BaseEnemyController>();
    }

    public override void Attach()
    {
        if (Enemy)
        {
            Enemy.IsAIEnabled = false;
        }
        
        base.Attach();
    }
    
    public override void Dettach()
    {
        if (Enemy)
        {
            Enemy.IsAIEnabled = true;
        }
        
        base.Dettach();
    }

    public void TeleportTo(Vector3 targetPosition, Vector3 targetDirection)
    {
        // Cancelling before and after the jump leaves the enemy standing still at the new spot.
        Enemy.CancelMovement();
        Enemy.transform.position = targetPosition;
        Enemy.UpdateTargetDirection(targetDirection);
        Enemy.CancelMovement();
    }

    public IEnumerator GotoPoint(Vector3 targetPosition)
    {
        Vector3 desiredDirection = targetPosition - Enemy.Position;
        Enemy.UpdateTargetDirection(desiredDirection);
        Enemy.navigator.SetDestination(targetPosition);
        Enemy.BodyAnimator.Walking = true;
        // Stops within about 0.45 units, since sqrt(0.2) ≈ 0.447, and updates facing from the
        // navigator's velocity each frame.
        while ((Enemy.Position - targetPosition).sqrMagnitude > 0.2)
        {
            Enemy.UpdateTargetDirection(Enemy.navigator.velocity);
            yield return 0;
        }
        Enemy.CancelMovement();
    }

    public void LookAt(Vector3 targetPosition)
    {
        Enemy.UpdateTargetDirection(targetPosition - Enemy.Position);
    }
}
