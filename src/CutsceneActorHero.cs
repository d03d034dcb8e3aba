/*
 * Cutscene wrapper for the player's hero. Awake takes the BaseHeroController on this object as the
 * Unit. Attach switches player input off before the base disables the collider, and Dettach
 * switches input back on. TeleportTo, Goto and LookAt steer the hero through its controller and
 * navigator.
 */
using UnityEngine;
using System.Collections;

public class CutsceneActorHero : CutsceneActorBaseUnit
{
    
    public BaseHeroController Hero
    {
        get
        {
            return Unit as BaseHeroController;
        }
        private set
        {
            Unit = value;
        }
    }

    
    protected override void Awake()
    {
        base.Awake();
        Hero = gameObject.GetComponent<BaseHeroController>();
    }

    public override void Attach()
    {
        if (Hero && Hero.InputController)
        {
            Hero.InputController.IsActive = false;
        }
        
        base.Attach();
    }
    
    public override void Dettach()
    {
        if (Hero && Hero.InputController)
        {
            Hero.InputController.IsActive = true;
        }
        
        base.Dettach();
    }
    
    public void TeleportTo(Vector3 targetPosition, Vector3 targetDirection)
    {
        // Cancelling before and after the jump leaves the hero standing still at the new spot,
        // facing targetDirection.
        Hero.CancelMovement();
        Hero.transform.position = targetPosition;
        Hero.SetDesiredDirection(targetDirection);
        Hero.CancelMovement();
    }

    public IEnumerator Goto(Vector3 targetPosition)
    {
        Hero.BodyAnimator.Walking = true;
        Hero.navigator.SetDestination(targetPosition);
        // Re-issues the destination every frame and faces along the velocity, stopping within
        // about 0.45 units.
        while ((Hero.Position - targetPosition).sqrMagnitude > 0.2)
        {
            Hero.navigator.SetDestination(targetPosition);
            Hero.SetDesiredDirection(Hero.navigator.velocity);
            yield return 0;
        }
        Hero.CancelMovement();
    }

    public void LookAt(Vector3 targetPosition)
    {
        Hero.SetDesiredDirection(targetPosition - Hero.Position);
    }
}
