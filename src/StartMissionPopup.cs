/*
 * Shows the pre-mission or revive overlay and runs the callback chosen by the last show method
 * when it hides. ShowPopup resets the boosts and henchman and targets the fight, while
 * ShowTapToContinue targets the game's revive. Prepare leaves the callback unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StartMissionPopup : MonoBehaviour
{
	public MissionDetailsBoosts PveBoosts;
	public Action Callback;
	public HashSet<HeroStats.ScrollType> Boosts;
    public GameObject TapLabel;
    public FriendProfile Henchman;

	public void ShowPopup()
	{
		Boosts = new HashSet<HeroStats.ScrollType>();
        Henchman = null;
		gameObject.SetActive(true);
        TapLabel.SetActive(false);
        PveBoosts.gameObject.SetActive(true);
        Callback = GameLoader.Instance.Fight;
	}

    public void ShowTapToContinue()
    {
        PveBoosts.gameObject.SetActive(false);
        gameObject.SetActive(true);
        TapLabel.SetActive(true);
        Callback = GameLoader.Game.Revive;
    }

    public void Prepare()
    {
        TapLabel.SetActive(true);
    }

    public void OnTap()
    {
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
		// This runs whichever action ShowPopup or ShowTapToContinue stored last.
		Callback();
    }
}
