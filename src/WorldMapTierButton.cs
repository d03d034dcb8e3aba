/*
 * One button on the world map. Setup chooses which sprites show and whether the button can be
 * clicked. OnClick passes Tier to the OnClickHandler that WorldMapPanel assigns in Awake.
 */
using System;
using UnityEngine;

public class WorldMapTierButton: MonoBehaviour
{
    // Members definitions

    public int Tier;
    
    public UISprite SelectedSprite;
    
    public UISprite UnlockedSprite;

    public UISprite LockedSprite;
	
	public GameObject Icon;

    public Action<int> OnClickHandler;
	
	//Methods
    public void Setup(bool selected, bool unlocked)
    {
        // Selected and unlocked shows SelectedSprite, unlocked alone shows UnlockedSprite, and
        // locked shows neither and disables the button.
        this.UnlockedSprite.enabled = !selected && unlocked;
        this.SelectedSprite.enabled = selected && unlocked;
        this.GetComponent<UIButton>().isEnabled = unlocked;
		Icon.SetActive(unlocked);
        if( LockedSprite != null )
		{
			LockedSprite.enabled = !unlocked;
		}
    }
	
    public void OnClick()
    {
        if (this.OnClickHandler != null)
        {
            this.OnClickHandler(this.Tier);
        }
    }
}
