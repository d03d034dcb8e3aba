/*
 * Shows the campaign tier buttons and handles switching tiers. Show marks each button as current
 * and unlocked or locked. Choosing another tier runs GoToTier, which starts the MainMenuMapLoader
 * load, cross-fades the two buttons over 2.5 seconds of real time and waits for OnTierLoaded
 * before returning to the tier map. A non-null transitionRoutine blocks new selections and Back
 * until the switch ends.
 */
using System.Collections;
using UnityEngine;

public class WorldMapPanel: MainMenuPanelBase
{
    private const float SetCurrentTierAnimationLength = 2.5f;
    
    public WorldMapTierButton[] TiersButtons;
	
	/// <summary>
	/// Non-null exactly while GoToTier is running, and used as the busy flag.
	/// </summary>
	private IEnumerator transitionRoutine = null;
	
	/// <summary>
	/// Cleared by GoToTier and set again by OnTierLoaded.
	/// </summary>
	private bool isLoadingDone = true;
	
    public override void Show()
    {
        int currentCampaignTier = MainMenuMapLoader.Instance.CurrentTierIndex;
        base.Show();
        int lastUnlockedTier = PlayerInfo.ActiveHero.CampaignInfo.GetLastUnlockedTier();
        for (int i = 0; i < this.TiersButtons.Length; ++i)
        {
            // Button i is selected when it is the current tier and unlocked when i is at or below
            // the last unlocked tier.
            this.TiersButtons[i].Setup(currentCampaignTier == i, i <= lastUnlockedTier);
        }
		isLoadingDone = true;
    }
	
    protected void Awake()
    {
        foreach (WorldMapTierButton button in this.TiersButtons) 
        {
            button.OnClickHandler = OnTierSelected;
        }
    }
	
	private void OnTierLoaded(bool success)
	{
		isLoadingDone = true;
	}

    private IEnumerator GoToTier(int tierFrom, int tierTo)
    {
		isLoadingDone = false;
        var buttonFrom = this.TiersButtons[tierFrom];
        var buttonTo   = this.TiersButtons[tierTo];
		// Subscribing before SetCurrentTier means a load that reports completion during that call
		// still sets isLoadingDone.
		MainMenuMapLoader.Instance.OnTierLoaded += OnTierLoaded;
		MainMenuMapLoader.Instance.SetCurrentTier(tierTo, null);
		buttonFrom.UnlockedSprite.enabled = true;
		buttonFrom.SelectedSprite.enabled = true;
		buttonTo.UnlockedSprite.enabled = true;
		buttonTo.SelectedSprite.enabled = true;
        // Real time keeps the fade length the same regardless of Time.timeScale.
        float startTime = UnityEngine.Time.realtimeSinceStartup; 
        float endTime = startTime + SetCurrentTierAnimationLength;
        while (UnityEngine.Time.realtimeSinceStartup < endTime)
        {
            // k rises from 0 to 1; for example, 1.25 s into the fade k is 0.5 and all four sprites
            // are half visible.
            float k = UnityEngine.Mathf.InverseLerp(startTime, endTime, UnityEngine.Time.realtimeSinceStartup);
			buttonFrom.UnlockedSprite.alpha = k;
			buttonFrom.SelectedSprite.alpha = 1.0f-k;
			buttonTo.UnlockedSprite.alpha = 1.0f-k;
			buttonTo.SelectedSprite.alpha = k;
            // The fade is updated about ten times a second rather than every frame.
            yield return new WaitForSeconds(0.1f);
        }
		buttonFrom.UnlockedSprite.alpha = 1.0f;
		buttonFrom.SelectedSprite.alpha = 1.0f;
		buttonTo.UnlockedSprite.alpha = 1.0f;
		buttonTo.SelectedSprite.alpha = 1.0f;
		// After the fade, the old tier shows only its unlocked sprite and the new tier only its
		// selected sprite.
		buttonFrom.SelectedSprite.enabled = false;
		buttonTo.UnlockedSprite.enabled = false;
		// The loading panel appears only when the load takes longer than the animation.
		if( !isLoadingDone )
		{
			NavigationPanel.Instance.TierLoadingPanel.SetActive(true);
		}
		while( !isLoadingDone )
		{
			// Polls once per frame until OnTierLoaded sets the flag.
			yield return 0;
		}
		NavigationPanel.Instance.TierLoadingPanel.SetActive(false);
		MainMenuMapLoader.Instance.OnTierLoaded -= OnTierLoaded;
		yield return new WaitForEndOfFrame();
		// Cleared before navigating, so tier selection and Back work again afterwards.
		this.transitionRoutine = null;
		NavigationPanel.Instance.PanelTierMap.CameraEndMissionBehaviour();
        NavigationPanel.Instance.ShowTierMap();
    }

    private void OnTierSelected(int tier)
    {
        // Clicks during a transition are ignored.
        if (this.transitionRoutine != null)
        {
            return;
        }
        
        int currentCampaignTier = MainMenuMapLoader.Instance.CurrentTierIndex;
        if (tier != currentCampaignTier)
        {
            // The routine is stored before it starts, so the busy check applies straight away.
            this.transitionRoutine = this.GoToTier(currentCampaignTier, tier);
            this.StartCoroutine(this.transitionRoutine);
        }
        else
        {
            NavigationPanel.Instance.ShowTierMap();
        }
    }

    /// <summary>
    /// Only changes the buttons' visuals and clickability; the hero's campaign progress is not
    /// touched.
    /// </summary>
    public void CheatUnlockAllTiers()
    {
        int currentCampaignTier = MainMenuMapLoader.Instance.CurrentTierIndex;
        for (int i = 0; i < this.TiersButtons.Length; ++i)
        {
            this.TiersButtons[i].Setup(currentCampaignTier == i, true);
        }
    }

    public void OnBackButtonClick()
    {
        if (this.transitionRoutine != null)
        {
            return;
        }
        NavigationPanel.Instance.ShowTierMap();
    }
}
