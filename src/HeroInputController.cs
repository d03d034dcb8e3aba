/*
 * Base for whatever steers a hero, player input or AI, receiving targets, teleport and damage
 * notices, and room transitions.
 */
using UnityEngine;

public abstract class HeroInputController : MonoBehaviour 
{
	public bool IsActive { get; set;}

	public abstract void SetTarget(BaseEnemyController target, Vector3 targetPosition);
	public abstract void ResetTarget();

	public abstract void OnEnemyTeleported(BaseEnemyController enemy);

	public abstract void OnDamageReceived(float damage, BaseUnitController sender, BaseUnitController.DamageAttackType attackType);

	public abstract void GotoNextRoom();
}
