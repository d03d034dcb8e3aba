/*
 * Shows at most one of four boss boundary effects at a time. Awake checks that all four parts are
 * assigned and then hides them. Show swaps the visible part, and currentBounds remembers which
 * part is showing.
 */
using UnityEngine;

public class AzmadeaBounds : MonoBehaviourExt
{
	public enum Type
	{
		None,
		Phase1,
		Phase2,
		Phase3,
		Phase4
	}

	public AzmadeaBoundsPart Phase1;
	public AzmadeaBoundsPart Phase2;
	public AzmadeaBoundsPart Phase3;
	public AzmadeaBoundsPart Phase4;

	AzmadeaBoundsPart currentBounds;

	protected void Awake()
	{
		CheckProperty(Phase1, "Phase1");
		CheckProperty(Phase2, "Phase2");
		CheckProperty(Phase3, "Phase3");
		CheckProperty(Phase4, "Phase4");

		Hide();
	}

	public void Hide()
	{
		Phase1.Hide();
		Phase2.Hide();
		Phase3.Hide();
		Phase4.Hide();
		currentBounds = null;
	}

	public void Show(Type type)
	{
		// Type.None matches no case, so the current part is kept and nothing changes. If nothing
		// is showing, boundToShow stays null and the method returns early, so None never calls
		// Show on a null part.
		var boundToShow = currentBounds;
		switch (type)
		{
			case Type.Phase1: boundToShow = Phase1; break;
			case Type.Phase2: boundToShow = Phase2; break;
			case Type.Phase3: boundToShow = Phase3; break;
			case Type.Phase4: boundToShow = Phase4; break;
		}

		if (currentBounds == boundToShow)
			return;

		// Hide clears currentBounds, so it must run before the new part is assigned.
		Hide();

		currentBounds = boundToShow;
		currentBounds.Show();
	}
}
