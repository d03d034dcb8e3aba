/*
 * Drives the hero toward a single target, either an enemy or a point, chosen by the player or
 * picked automatically. Each frame UpdateTarget drops dead targets, rescans enemies when there is
 * no target or an automatic target's timer has run out, and copies the enemy's position.
 * UpdateDesiredDirection and UpdateMove then steer the hero there through the NavMeshAgent. A
 * forced target, set through the public SetTarget, shows the indicator and is not replaced by the
 * scan while it lasts; automatic targets hide it.
 */
using System;
using Newtonsoft.Json.Linq;
using Spine;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerInputCommandpad : PlayerInputController
{
	public bool HasTarget { get; private set; }
	public BaseEnemyController TargetEnemy { get; private set; }
	public Vector3 TargetPosition { get; private set; }

	protected override void UpdateTarget()
	{
		base.UpdateTarget();

		if (HasTarget && TargetEnemy != null)
		{
			// Self-cleaning
			if (!TargetEnemy || TargetEnemy.IsDead())
			{
				ResetTarget();
			}
		}

		// With TutorialAutoaimDisabled set, the scan is off and targets come only from SetTarget
		// and GotoNextRoom.
		if (!TutorialAutoaimDisabled)
		{
			// When we have target, target is not forced and approach timeout reached, try to find better target
			if (HasTarget && !ForceTarget)
			{
				// Only automatic targets count down, starting from
				// ForceUpdateTargetEnemyTimoutSeconds.
				forceUpdateTargetEnemyTimout -= Time.deltaTime;
			}

			if (!HasTarget || (!ForceTarget && forceUpdateTargetEnemyTimout < 0))
			{

				BaseEnemyController bestTarget = null;
				// GetNextTarget
				float minDistance = 0f;
				foreach (var enemy in GameLoader.Game.AllEnemies)
				{
					if (enemy && !enemy.IsDead() && !enemy.IsSpawnedWalk())
					{
						float sqrDistanceFromEnemyToHero = (enemy.Position - Hero.Position).sqrMagnitude;
						if (enemy.isInvulnerable()) {
							// Scaling the squared distance means an invulnerable enemy wins only
							// when it is more than about 2.24 times closer: one at 2 units scores
							// 20 and loses to an ordinary enemy at 4 units, which scores 16.
							sqrDistanceFromEnemyToHero *= 5;
						}

						if (bestTarget == null || minDistance > sqrDistanceFromEnemyToHero)
						{
							bestTarget = enemy;
							minDistance = sqrDistanceFromEnemyToHero;
						}
					}
				}

				// The timer resets only when the choice changes; while the same enemy stays best,
				// the expired timer keeps the scan running every frame.
				if (TargetEnemy != bestTarget)
				{
					ResetTarget();
					SetAutoTarget(bestTarget);
					forceUpdateTargetEnemyTimout = ForceUpdateTargetEnemyTimoutSeconds;
				}
			}
		}

		if (HasTarget && TargetEnemy != null)
		{
			// Follows a moving enemy; point targets keep the position given to SetTarget.
			TargetPosition = TargetEnemy.Position;
			if (ForceTarget)
			{
				TargetIndicator.ShowAt(TargetEnemy);
			}
		}
	}

	protected override void UpdateDesiredDirection()
	{
		if (HasTarget)
		{
			Hero.SetDesiredDirection(TargetPosition - Hero.Position);
		}
	}

	// attack start after skill finished
	protected override bool UpdateUseSkills()
	{
		if (base.UpdateUseSkills())
		{
			return true;
		}

		if (Hero.CanUseSkills())
		{
			// Attacks on the button or as soon as the current enemy is within reach, so a selected
			// enemy is attacked without further input.
			if (HUD.GetAttackButtonPressed() || TargetEnemy && Hero.CanAttackTarget(TargetEnemy))
			{
				Hero.StartAttack();
				return true;
			}
		}

		return false;
	}

	protected override void UpdateMove()
	{
		if (HasTarget)
		{
			var direction = TargetPosition - Hero.Position;
			var sqrDistance = direction.sqrMagnitude;

			// Compares squared lengths, so the 0.3 stop radius is checked against 0.09.
			if (sqrDistance > DesiredTargetAccuracy*DesiredTargetAccuracy)
			{
				direction.Normalize();

				navigator.speed = Hero.GetMoveSpeed();
				navigator.SetDestination(TargetPosition);

				Hero.SetDesiredDirection(direction);
				Hero.SetCurrentVelocity(navigator.speed * direction);
				Hero.StartWalking();
				return;
			}
			else if (!TargetEnemy)
			{ 
				// A reached point target is finished and cleared; an enemy target stays, so the
				// hero keeps facing it and can attack it.
				ResetTarget();
			}
		}
		Hero.CancelMovement();
	}

	const float DesiredTargetAccuracy = 0.3f;
	const float AttackDelaySeconds = 1f;
	const float UpdateSelectedTargetEnemyTimoutSeconds = 10f;
	const float ForceUpdateTargetEnemyTimoutSeconds = 1f;

	private CommandpadTarget TargetIndicator;

	private void SetAutoTarget(BaseEnemyController target)
	{
		// Automatic targets are not forced, so the scan may replace them later.
		SetTarget(target, target.Position, false);
	}

	public override void SetTarget(BaseEnemyController target, Vector3 targetPosition)
	{
		// The base call does nothing; the private overload does the work.
		base.SetTarget(target, targetPosition);
		SetTarget(target, targetPosition, true);
	}

	private bool ForceTarget = false;

	private void SetTarget(BaseEnemyController target, Vector3 targetPosition, bool force)
	{
		HasTarget = true;
		TargetEnemy = target;
		TargetPosition = targetPosition;
		ForceTarget = force;
		forceUpdateTargetEnemyTimout = ForceUpdateTargetEnemyTimoutSeconds;

		if (force)
		{                     
			if (target)
			{
				TargetIndicator.ShowAt(target);
			}
			else
			{
				TargetIndicator.ShowAt(targetPosition);
			}
		}
		else
		{
			TargetIndicator.Hide();
		}
	}

	public override void ResetTarget()
	{
		TargetEnemy = null;
		HasTarget = false;
		TargetIndicator.Hide();
		ForceTarget = false;
		forceUpdateTargetEnemyTimout = ForceUpdateTargetEnemyTimoutSeconds;
	}

	public override void OnEnemyTeleported(BaseEnemyController enemy)
	{
		if (TargetEnemy == enemy)
		{
			ResetTarget();
		}
	}


	public bool TutorialAutoaimDisabled;
	float forceUpdateTargetEnemyTimout = ForceUpdateTargetEnemyTimoutSeconds;

	public override void GotoNextRoom()
	{
		if (GameLoader.Game.CurrentRoom.enabled)
		{
			var desiredTarget = GameLoader.Game.CurrentRoom.RoomTrigger.bounds.center;
			// As an unforced point target, it can be replaced by an enemy once the timer expires.
			SetTarget(null, desiredTarget, false);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Must run before any SetTarget or ResetTarget, since both use the indicator.
		TargetIndicator = GameLoader.Instance.GetComponentInChildren<CommandpadTarget>();
	}
}
