/*
 * Target marker on the command pad. It plays "Play" at a position or "PlayEnemy" at a unit, and
 * "Hide" to hide. An animation restarts only when the marker was hidden or switches between
 * position and unit mode, so repeated calls in one mode just move it.
 */
using UnityEngine;

public class CommandpadTarget : MonoBehaviour
{
	bool IsShown = false;
	Animator TargetAnimator;
	
	BaseUnitController TargetUnit = null;
	protected void Awake()
	{
		TargetAnimator = GetComponent<Animator>();
	}

	public void ShowAt(Vector3 targetPosition)
	{
		// Replays when hidden or when the last target was a unit. Otherwise it only moves.
		if (!IsShown||TargetUnit)
		{
			TargetAnimator.Play("Play");
			IsShown = true;
		}
		transform.position = targetPosition;
		TargetUnit = null;
	}
	public void ShowAt(BaseUnitController targetUnit)
	{
		if (!IsShown||!TargetUnit)
		{
			TargetAnimator.Play("PlayEnemy");
			IsShown = true;
		}
		TargetUnit = targetUnit;
		// The position is copied once. The marker does not follow the unit afterwards.
		transform.position = targetUnit.Position;
	}
	public void Hide()
	{
		if (IsShown)
		{
			TargetAnimator.Play("Hide");
			IsShown = false;
		}
	}
}
