/*
 * Maps the joystick offset straight to facing and velocity each frame. GotoNextRoom stores a point
 * that the hero walks to through the NavMeshAgent while the stick is idle; any stick input cancels
 * it.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class PlayerInputJoystik : PlayerInputController
{
	public override void GotoNextRoom()
	{
		GotoNextRoomPosition = GameLoader.Game.CurrentRoom.RoomTrigger.bounds.center;
		IsGotoNextRoom = true;
	}

	private Vector3 GotoNextRoomPosition;
	private bool IsGotoNextRoom;

	/// <summary>
	/// If no enemy can be attacked in the current direction, tries the opposite horizontal one with
	/// x negated and z dropped, e.g. (0.6, 0, 0.8) becomes (-0.6, 0, 0); if that fails too, the
	/// original direction is restored.
	/// </summary>
	private void autoAimBeforeStartAttack()
	{
		Vector3 initialDirection = Hero.GetDesiredDirection();

		foreach (var enem in GameLoader.Game.AllEnemies)
		{
			if (Hero.CanAttackTarget(enem)) return;
		}
		Hero.SetDesiredDirection(new Vector3(-Hero.GetDesiredDirection().x, 0, 0));

		foreach (var enem in GameLoader.Game.AllEnemies)
		{
			if (Hero.CanAttackTarget(enem)) return;
		}
		Hero.SetDesiredDirection(initialDirection);
	}
	protected override bool UpdateUseSkills()
	{
		// The attack button is checked before the specials, so it wins when both are pressed.
		if (Hero.CanUseSkills())
		{
			if (HUD.GetAttackButtonPressed())
			{
				autoAimBeforeStartAttack();
				Hero.StartAttack();
				return true;
			}
		}
		return base.UpdateUseSkills();
	}

	protected override void UpdateDesiredDirection()
	{
		var joyOffset = HUD.GetJoystickOffset();
		// Zero on both axes means no input, and the last facing is kept.
		var hasInput = joyOffset.x != 0 || joyOffset.z != 0;

		if (hasInput){
			Hero.SetDesiredDirection(joyOffset);
		}
	}

	protected override void UpdateMove()
	{
		var joyOffset = HUD.GetJoystickOffset();
		var hasInput = joyOffset.x != 0 || joyOffset.z != 0;

		if (hasInput)
		{
			joyOffset.Normalize();

			var currentVelocity = joyOffset *Hero.GetMoveSpeed();

			Hero.SetCurrentVelocity(currentVelocity);

			// The agent's speed comes from the MoveSpeed stat, while the velocity uses
			// GetMoveSpeed.
			navigator.speed = Hero.HeroStats.StatValue(StatsDB.StatId.MoveSpeed);
			navigator.Move(currentVelocity * Time.deltaTime);

			Hero.StartWalking();
			IsGotoNextRoom = false;
		}
		else if (IsGotoNextRoom)
		{
			var direction = GotoNextRoomPosition - Hero.Position;
			var sqrDistance = direction.sqrMagnitude;

			// 0.1 is a squared distance, so the hero arrives within about 0.32 units.
			if (sqrDistance > 0.1)
			{
				navigator.speed = Hero.GetMoveSpeed();
				navigator.SetDestination(GotoNextRoomPosition);

				Hero.SetDesiredDirection(direction);
				Hero.SetCurrentVelocity(navigator.speed * direction);
				Hero.StartWalking();
			}
			else
			{
				IsGotoNextRoom = false;
			}
		}
		else
		{
			Hero.CancelMovement();
		}
	}
}
