/*
 * Hero class button that passes itself to the assigned handler when its hide animation finishes.
 */
using Common;
using UnityEngine;
using System;

public class MainMenuCharacterCreateClassCell : MonoBehaviour
{
	public PlayerInfo.HeroId HeroId;
	public GameObject ShadeSprite;
	
	private void onAnimationHideFinish()
	{
		if (onHideFinishedEvent != null)
			onHideFinishedEvent(this);
	}
	
	public Action<MainMenuCharacterCreateClassCell> onHideFinishedEvent;
}
