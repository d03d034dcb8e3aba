/*
 * One talent slot on the trainer screen. LoadIcon stores the talent id that the panel later
 * compares with the upgrading talent, and loads the sprite from Resources. It tries the hero's own
 * TrainerIcons folder first and falls back to a common one.
 */
using System;
using UnityEngine;
using CymeVik;

public class MenuTrainerTalantIcon: MonoBehaviour
{
    // Members definitions

    public UILabel LevelLabel;
    
    public UI2DSprite IconSprite;
    
    public GameObject SelectionIndicator;
    
    public GameObject LockedIndicator;
    
    public UILabel LockedLvlLabel;
    
    public GameObject UpgradeableIndicator;
    
    public GameObject InProgressIndicator;
    
    public HeroStats.TalantId TalantId
    {
        get;
        private set;
    }

	//Methods
    public void LoadIcon(PlayerInfo.HeroId heroId, HeroStats.TalantId talantId)
    {
        this.TalantId = talantId;
        // Example: hero Viking with a talent member named Power gives the path
        // Units/Heroes/Viking/TrainerIcons/power.
        string resourcePath = "Units/Heroes/" + heroId.ToString() + "/TrainerIcons/" + talantId.ToString().ToLower();
        Sprite icon = Resources.Load<Sprite>(resourcePath);

        if (icon == null)
        {
            resourcePath = "Units/Heroes/Common/TrainerIcons/" + talantId.ToString().ToLower();
            icon = Resources.Load<Sprite>(resourcePath);
        }

        this.IconSprite.sprite2D = Resources.Load<Sprite>(resourcePath);
    }
}
