/*
 * Drives the trainer screen, where the active hero's talents are viewed, selected and upgraded
 * with gold or crystals. Start loads the talent icons, and Show and Start both redraw everything
 * through updateAll from PlayerInfo.ActiveHero and StatsDB. The selectedTalantId field decides
 * what each part shows. While a talent is upgrading, Update redraws the upgrade block every frame
 * and asks the server to refresh once the time runs out. The button handlers compare costs with
 * the player's currency, then either offer the shop or send a request whose success reply triggers
 * a redraw. Show subscribes to PlayerInfo.ResourcesChanged, and Hide and OnDestroy both
 * unsubscribe.
 */
using System;
using System.Text;
using UnityEngine;
using Connection;
using MainMenu.Inventory;
using CymeVik;

public class MainMenuTrainerPanel: MainMenuPanelBase
{
    // Members definitions

    public HeroInfoContainer HeroInfoContainer;
	
	public HeroSummaryStatsInfo	HeroStatsContainer;
	
    public MenuTrainerTalantIcon[] Talants;
    
	
    public UILabel SelectedTalantNameLabel;
    
    public UILabel SelectedTalantLevelLabel;
    
    public UILabel SelectedTalantDescriptionLabel;
    
    public UILabel SelectedTalantStatsLabel;
    
    public UILabel SelectedTalantSelectLabel;
    
    
    public UILabel UpgradeTalantSelectLabel;
    
    public UILabel UpgradeTalantUnavailableLabel;
    
    public UILabel UpgradeTalantNameLabel;
    
    public UILabel UpgradeTalantTimeLabel;
    
    public GameObject UpgradeTalantForGoldButton;
    
    public UILabel UpgradeTalantGoldCostLabel;
    
    public GameObject UpgradeTalantForCristallsButton;
    
    public UILabel UpgradeTalantCristallsCostLabel;
    
    public UIProgressBar UpgradeTalantProgress;
    
    
    public GameObject TutorialPivotTrainForGoldButton;
    
    
    public GameObject Cheat_LevelUpButton;
    
    
    /// <summary>
    /// TalantIdNone means nothing is selected; every update method branches on this value.
    /// </summary>
    private HeroStats.TalantId selectedTalantId = HeroStats.TalantIdNone;
    
    /// <summary>
    /// Set only by updateUpgradeTalantInfo while some talent is upgrading; Update polls it so the
    /// countdown and progress bar are redrawn each frame.
    /// </summary>
    private bool autoUpdateUpgradeBlock = false;

	// Properties
	
    public HeroStats.TalantId SelectedTalant
    {
        get { return this.selectedTalantId;}
    }
    
    /// <summary>
    /// Reset in Show and set to true as soon as a gold upgrade request is sent, before the server
    /// answers.
    /// </summary>
    public bool TalantTrainedForGold
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Set to true for a crystal-paid start and for a crystal-paid finish alike, before the server
    /// answers.
    /// </summary>
    public bool TalantTrainedForCrystal
    {
        get;
        private set;
    }

	//Methods	
    public override void Show()
    {
        base.Show();
        
        ConnectionManager.Instance.LogScreen("Trainer");
        
        this.TalantTrainedForGold = false;
        this.TalantTrainedForCrystal = false;
        HeroAvatarManager.Instance.TrainerAvatar.SetHeroModel(new ActiveHeroStatsProvider());

        this.updateAll();
		// The full stats panel may be unassigned; when it exists, it is hidden each time this
		// panel is shown.
		if ( HeroStatsContainer.FullHeroStatInfo != null)
		{   
			HeroStatsContainer.FullHeroStatInfo.Hide();
		}
		//Subscribe to update resources
		PlayerInfo.ResourcesChanged += OnResourcesChanged;
    }
	
    public override void Hide ()
    {                
		// Clears the avatar model.
        HeroAvatarManager.Instance.TrainerAvatar.ClearHeroModel();
		//Unsubscribe from update resources
		PlayerInfo.ResourcesChanged -= OnResourcesChanged;

        base.Hide ();
    }
    
    /// <summary>
    /// Removing a handler that is not subscribed has no effect, so unsubscribing here as well as in
    /// Hide is harmless.
    /// </summary>
    protected void OnDestroy()
    {
		//Unsubscribe from update resources
		PlayerInfo.ResourcesChanged -= OnResourcesChanged;
    }
	
    /// <summary>
    /// Icons are loaded only here, for the hero that is active at that moment; Show redraws their
    /// state but does not reload the sprites.
    /// </summary>
    protected void Start()
    {
        this.loadTalantIcons();
        this.updateAll();
        // The level-up cheat button is visible only when Utility.CheatsEnabled returns true.
        this.Cheat_LevelUpButton.SetActive(Utility.CheatsEnabled());
    }
    
    protected void Update()
    {
        // Keeps the timer live without any event from the upgrade itself.
        if (this.autoUpdateUpgradeBlock)
        {
            this.updateUpgradeTalantInfo();
        }
    }    
    private void loadTalantIcons()
    {
        // The integer value of each talent enum member is used as an index into Talants, and
        // values outside the array are skipped, so Talants must follow enum order.
        foreach (HeroStats.TalantId talantId in Enum.GetValues(typeof(HeroStats.TalantId)))
        {
            int index = (int)talantId;
            if ((index >= 0) && (index < this.Talants.Length))
            {
                MenuTrainerTalantIcon icon = this.Talants[index];
                icon.LoadIcon(PlayerInfo.ActiveHero.HeroId, talantId);
            }
        }
    }
    
    /// <summary>
    /// Order matters: updateHeroInfo passes the talent to HeroStatsContainer.UpdateStats before
    /// updateSelectedTalantInfo reads HeroStatsContainer.DummyStats.
    /// </summary>
    private void updateAll()
    {
        this.updateHeroInfo();
        this.updateSelectedTalantInfo();
        this.updateUpgradeTalantInfo();
        this.updateTalantsIcons();
    }

    private void updateHeroInfo()
    {
        this.HeroInfoContainer.SetHero(PlayerInfo.ActiveHero);
		// A selected talent that is still locked is handled like no selection, so the stats show
		// no talent preview.
		if (selectedTalantId == HeroStats.TalantIdNone || isTalantLocked(selectedTalantId))
		{
			HeroStatsContainer.UpdateStats(HeroStats.TalantIdNone);	
		}
		else
		{
			HeroStatsContainer.UpdateStats(selectedTalantId);	
		}
    }
    
    private void updateSelectedTalantInfo()
    {
        // Here, selected means chosen and not locked; a locked choice shows only the prompt to
        // select a talent.
        bool isTalantSelected = this.selectedTalantId != HeroStats.TalantIdNone && !this.isTalantLocked(this.selectedTalantId);
        this.SelectedTalantSelectLabel.gameObject.SetActive(!isTalantSelected);
        this.SelectedTalantNameLabel.gameObject.SetActive(isTalantSelected);
        this.SelectedTalantLevelLabel.gameObject.SetActive(isTalantSelected);
        this.SelectedTalantDescriptionLabel.gameObject.SetActive(isTalantSelected);
        this.SelectedTalantStatsLabel.gameObject.SetActive(isTalantSelected);
        if (isTalantSelected)
        {
            HeroStats heroStats = PlayerInfo.ActiveHero;
            int talantLevel = heroStats.TalantLevel(this.selectedTalantId);
            bool canUpgradeTalant = heroStats.CanUpgradeTalant(this.selectedTalantId);
            // UpgradeTalantsInfo holds one entry per upgrade step; with 3 entries, level 3 is max,
            // while level 2 reads entry [2] for the next step's MinLevel.
            bool isMaxLevel = talantLevel >= StatsDB.UpgradeTalantsInfo[(int)this.selectedTalantId].Length;
            // MinLevel is read only when a next step exists, which keeps the index in range.
            int heroLevelRequired = isMaxLevel ? 0 : StatsDB.UpgradeTalantsInfo[(int)this.selectedTalantId][talantLevel].MinLevel;

            this.SelectedTalantNameLabel.text = heroStats.TalantName(this.selectedTalantId);
			if (canUpgradeTalant)
			{
				// Example: at level 2 the string is formatted with 2 and 3; at level 0 the string
				// without a previous level gets only 1.
				this.SelectedTalantLevelLabel.text = talantLevel > 0 ? string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_UPGRADE_INFO_TALENT_LEVEL"), talantLevel, talantLevel+1) : string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_UPGRADE_INFO_TALENT_LEVEL_NO_PREV"), talantLevel+1);
			}
			else
			{
				// If the talent can't be upgraded, it is either at max level or waiting for the
				// hero level from the next step.
				this.SelectedTalantLevelLabel.text = isMaxLevel ?  string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_UPGRADE_INFO_TALENT_LEVEL_MAX"), talantLevel) : string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_UPGRADE_INFO_TALENT_LEVEL_LOCKED"), talantLevel, heroLevelRequired);
			}
            this.SelectedTalantDescriptionLabel.text = heroStats.GetTalantDescription(this.selectedTalantId);
            
            StringBuilder sb = new StringBuilder(string.Empty);
            string infoString = Localization.LocalizedString("UI_TRAINER_TALENT_STATS_STRING");
            // Stats for the current level appear only after at least one level has been trained.
            if (talantLevel > 0)
            {
                sb.AppendFormat(infoString, talantLevel);
                sb.Append(heroStats.GetTalantStatsDescription(this.selectedTalantId));
            }
            // The next-level preview starts with an NGUI colour tag, so it is drawn in a different
            // colour from the current stats.
            if (canUpgradeTalant && !isMaxLevel)
            {
                // The line break is added only when current-level text precedes the preview.
                if (sb.Length > 0)
                {
                    sb.Append("\n");
                }
                sb.Append("[c][006600]");
                sb.AppendFormat(infoString, talantLevel + 1);
                sb.Append(this.HeroStatsContainer.DummyStats.GetTalantStatsDescription(this.selectedTalantId));
            }
            this.SelectedTalantStatsLabel.text = sb.ToString();
        }
    }
    
    /// <summary>
    /// Three exclusive states: a talent being upgraded takes precedence over any selection, then a
    /// selected talent, then nothing selected.
    /// </summary>
    private void updateUpgradeTalantInfo()
    {
        HeroStats heroStats = PlayerInfo.ActiveHero;
        // Cleared first and set again only in the upgrading branch, so per-frame polling stops
        // once no upgrade remains.
        this.autoUpdateUpgradeBlock = false;
        if (heroStats.UpgradingTalantId != HeroStats.TalantIdNone)
        {
            this.autoUpdateUpgradeBlock = true;
            // When the timer reaches zero, a refresh is requested, and the IsInProgress check
            // stops the per-frame polling from sending another request before the answer arrives.
            if (!ConnectionManager.Instance.IsInProgress && heroStats.UpgradingTalantRemainingTime() == 0)
            {
                ConnectionManager.Instance.RefreshUpgradingTalant(new ConnectionHandlerContext(onActionDone));
            }
            this.UpgradeTalantSelectLabel.gameObject.SetActive(false);
            this.UpgradeTalantUnavailableLabel.gameObject.SetActive(false);
            this.UpgradeTalantNameLabel.gameObject.SetActive(true);
            this.UpgradeTalantNameLabel.text = heroStats.TalantName(heroStats.UpgradingTalantId);
            this.UpgradeTalantForGoldButton.SetActive(false);
            this.UpgradeTalantGoldCostLabel.gameObject.SetActive(false);
            int finishCost = heroStats.UpgradingTalantFinishCost();
            // The finish button appears only while finishing still costs crystals; the cost label
            // stays visible.
            this.UpgradeTalantForCristallsButton.SetActive(finishCost > 0);
            this.UpgradeTalantCristallsCostLabel.gameObject.SetActive(true);
            this.UpgradeTalantCristallsCostLabel.text = finishCost.ToString();
            this.UpgradeTalantTimeLabel.gameObject.SetActive(true);
            int remainingTimeSeconds = heroStats.UpgradingTalantRemainingTime();
            this.UpgradeTalantTimeLabel.text = Utility.TimeToString(remainingTimeSeconds, true);
            this.UpgradeTalantProgress.gameObject.SetActive(true);
            float progress = heroStats.UpgradingTalantProgress();
            this.UpgradeTalantProgress.value = progress;
        }
        else if (this.selectedTalantId != HeroStats.TalantIdNone)
        {
            this.UpgradeTalantSelectLabel.gameObject.SetActive(false);
            this.UpgradeTalantProgress.gameObject.SetActive(false);
            if (!heroStats.CanUpgradeTalant(this.selectedTalantId))
            {
                // Same max-level check as in updateSelectedTalantInfo, used to choose between the
                // max-level and the required-level message.
                bool isMaxLevel = heroStats.TalantLevel(this.selectedTalantId) >= StatsDB.UpgradeTalantsInfo[(int)this.selectedTalantId].Length;
                int heroLevelRequired = isMaxLevel ? 0 : StatsDB.UpgradeTalantsInfo[(int)this.selectedTalantId][heroStats.TalantLevel(this.selectedTalantId)].MinLevel;
                this.UpgradeTalantUnavailableLabel.gameObject.SetActive(true);
                this.UpgradeTalantUnavailableLabel.text = isMaxLevel ? Localization.LocalizedString("UI_TRAINER_TALENT_MAX_LEVEL") : string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_NEED_HERO_LEVEL"), heroLevelRequired);
                this.UpgradeTalantNameLabel.gameObject.SetActive(false);
                this.UpgradeTalantForGoldButton.SetActive(false);
                this.UpgradeTalantGoldCostLabel.gameObject.SetActive(false);
                this.UpgradeTalantForCristallsButton.SetActive(false);
                this.UpgradeTalantCristallsCostLabel.gameObject.SetActive(false);
                this.UpgradeTalantTimeLabel.gameObject.SetActive(false);
            }
            else
            {
                this.UpgradeTalantUnavailableLabel.gameObject.SetActive(false);
                this.UpgradeTalantNameLabel.gameObject.SetActive(true);
                this.UpgradeTalantNameLabel.text = heroStats.TalantName(this.selectedTalantId);
                int goldCost = heroStats.UpgradeTalantCost(this.selectedTalantId);
                // Each pay button appears only for a positive cost, but both cost labels are
                // always shown in this state.
                this.UpgradeTalantForGoldButton.SetActive(goldCost > 0);
                this.UpgradeTalantGoldCostLabel.gameObject.SetActive(true);
                this.UpgradeTalantGoldCostLabel.text = goldCost.ToString();
                int crystalsCost = heroStats.UpgradeTalantCristallsCost(this.selectedTalantId);
                this.UpgradeTalantForCristallsButton.SetActive(crystalsCost > 0);
                this.UpgradeTalantCristallsCostLabel.gameObject.SetActive(true);
                this.UpgradeTalantCristallsCostLabel.text = crystalsCost.ToString();
                // The upgrade time is truncated to whole seconds for Utility.TimeToString.
                int upgradeTime = (int)heroStats.UpgradeTalantTime(this.selectedTalantId);
                this.UpgradeTalantTimeLabel.gameObject.SetActive(true);
                this.UpgradeTalantTimeLabel.text = Utility.TimeToString(upgradeTime, true);
            }
        }
        else
        {
            // With nothing selected and nothing upgrading, only the select prompt is visible.
            this.UpgradeTalantSelectLabel.gameObject.SetActive(true);
            this.UpgradeTalantUnavailableLabel.gameObject.SetActive(false);
            this.UpgradeTalantNameLabel.gameObject.SetActive(false);
            this.UpgradeTalantForGoldButton.SetActive(false);
            this.UpgradeTalantGoldCostLabel.gameObject.SetActive(false);
            this.UpgradeTalantForCristallsButton.SetActive(false);
            this.UpgradeTalantCristallsCostLabel.gameObject.SetActive(false);
            this.UpgradeTalantProgress.gameObject.SetActive(false);
            this.UpgradeTalantTimeLabel.gameObject.SetActive(false);
        }
    }    
    private void updateTalantsIcons()
    {        
        HeroStats heroStats = PlayerInfo.ActiveHero;
        foreach (HeroStats.TalantId talantId in Enum.GetValues(typeof(HeroStats.TalantId)))
        {
            int index = (int)talantId;
            if ((index >= 0) && (index < this.Talants.Length))
            {
                MenuTrainerTalantIcon icon = this.Talants[index];
                if (!this.isTalantLocked(talantId))
                {
                    int talantLevel = heroStats.TalantLevel(talantId);
                    icon.LockedIndicator.SetActive(false);
                    icon.IconSprite.gameObject.SetActive(true);
                    icon.LevelLabel.gameObject.SetActive(talantLevel > 0);
                    icon.LevelLabel.text = string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_LEVEL"), talantLevel);
                    // The upgradeable marker is hidden on the talent that is already upgrading.
                    icon.UpgradeableIndicator.SetActive(heroStats.CanUpgradeTalant(talantId) && (heroStats.UpgradingTalantId != talantId));
                    // Compares the id that LoadIcon stored on the icon with the talent currently
                    // upgrading.
                    icon.InProgressIndicator.SetActive((heroStats.UpgradingTalantId != HeroStats.TalantIdNone) && (icon.TalantId == heroStats.UpgradingTalantId));
                }
                else
                {
                    // A locked talent shows the hero level needed for its first step, which is
                    // entry [0].
                    int heroLevelRequired = StatsDB.UpgradeTalantsInfo[(int)talantId][0].MinLevel;
                    icon.LockedIndicator.SetActive(true);
                    icon.IconSprite.gameObject.SetActive(false);
                    icon.LockedLvlLabel.text = string.Format(Localization.LocalizedString("UI_TRAINER_TALENT_MIN_LEVEL"), heroLevelRequired);
                    icon.UpgradeableIndicator.SetActive(false);
                    icon.InProgressIndicator.SetActive(false);
                }
                // The selection marker follows selectedTalantId even for locked talents.
                icon.SelectionIndicator.SetActive(this.selectedTalantId == talantId);
            }
        }
    }
    
    /// <summary>
    /// Locked means level 0 and not yet upgradeable; a talent at level 0 that can be upgraded is
    /// unlocked, and any talent at level 1 or higher never counts as locked.
    /// </summary>
    private bool isTalantLocked(HeroStats.TalantId talantId)
    {
        int talantLevel = PlayerInfo.ActiveHero.TalantLevel(talantId);
        bool canUpgradeTalant = PlayerInfo.ActiveHero.CanUpgradeTalant(talantId);
        return !canUpgradeTalant && (talantLevel == 0);
		
    }
    
    public void OnStatsInfoButtonClick()
    {

    }
    
    public void OnBackButtonClick()
    {
        NavigationPanel.Instance.ShowTierMap();
    }
    
    public void OnTalantButtonClick(MenuTrainerTalantIcon icon)
    {        
        // Locked talents can be selected too; the update methods then treat them as no selection.
        this.selectedTalantId = icon.TalantId;
        this.updateAll();
    }
    
    public void OnUpgradeForGoldButtonClick()
    {
        if (this.selectedTalantId != HeroStats.TalantIdNone)
        {
            HeroStats heroStats = PlayerInfo.ActiveHero;
            int cost = heroStats.UpgradeTalantCost(this.selectedTalantId);
            // Gold is checked on the client; when it is short, a confirmation offers the gold shop
            // instead of sending the request.
            if (PlayerInfo.Instance.Gold < cost)
            {
                ConnectionManager.Instance.LogEvent("Menu", "TrainerStartTrainNoGold", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                PopupWindowManager.Instance.ConfirmationPopup.Show(
                    new ConfirmationPopUp.ConfirmationPopUpContext(
                        Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), 
                        Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE"), 
                        result=> 
                        {
                            if( result )
                            {
                                ConnectionManager.Instance.LogEvent("Menu", "TrainerStartTrainBuyGoldYes", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                                NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Gold, false);
                            }
                            else
                            {
                                ConnectionManager.Instance.LogEvent("Menu", "TrainerStartTrainBuyGoldNo", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                            }
                        }
                    )
                );
            }
            else
            {
                ConnectionManager.Instance.LogEvent("Menu", "TrainerStartTrain", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId)); 
                // Set before the request and not cleared if the server rejects it.
                this.TalantTrainedForGold = true;
                ConnectionManager.Instance.UpgradeTalant(new UpgradeTalantContext(this.selectedTalantId, false, onActionDone));
            }
        }
    }
    
    /// <summary>
    /// Serves two purposes: if any talent is upgrading, it pays to finish that one whatever is
    /// selected; otherwise it starts the selected talent's upgrade paid with crystals.
    /// </summary>
    public void OnUpgradeForCristallsButtonClick()
    {
        HeroStats heroStats = PlayerInfo.ActiveHero;
        HeroStats.TalantId talantId = heroStats.UpgradingTalantId;
        bool isFinishUpgradingCaller = talantId != HeroStats.TalantIdNone;
        if (!isFinishUpgradingCaller)
        {
            talantId = this.selectedTalantId;
            if (talantId == HeroStats.TalantIdNone)
            {
                return;
            }
        }
        // Example: while a talent is upgrading, the cost is the finish cost for the remaining
        // time, otherwise the full crystal price of the selected talent.
        int crystalCost = isFinishUpgradingCaller ? heroStats.UpgradingTalantFinishCost() : heroStats.UpgradeTalantCristallsCost(talantId);
        if (PlayerInfo.Instance.Crystals < crystalCost)
        {
            ConnectionManager.Instance.LogEvent("Menu", "TrainerFinishTrainNoCrystals", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
            PopupWindowManager.Instance.ConfirmationPopup.Show(
                new ConfirmationPopUp.ConfirmationPopUpContext(
                    Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), 
                    Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), 
                    result=>
                    {
                        if( result )
                        {
                            ConnectionManager.Instance.LogEvent("Menu", "TrainerFinishTrainBuyCrystalsYes", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                            NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals, false);
                        }
                        else
                        {
                            ConnectionManager.Instance.LogEvent("Menu", "TrainerFinishTrainBuyCrystalsNo", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                        }
                    }
                )
            );
        }
        else
        {
            this.TalantTrainedForCrystal = true;
            if (isFinishUpgradingCaller)
            {
                ConnectionManager.Instance.LogEvent("Menu", "TrainerFinishTrain", selectedTalantId.ToString(), PlayerInfo.ActiveHero.TalantLevel(this.selectedTalantId));
                // Finishes the talent that is upgrading, which can differ from the selected one.
                ConnectionManager.Instance.FinishUpgradingTalant(new FinishUpgradingTalantContext(heroStats.UpgradingTalantId, this.onActionDone));
            }
            else
            {
                // The true argument marks this start as paid with crystals; the gold path passes
                // false.
                ConnectionManager.Instance.UpgradeTalant(new UpgradeTalantContext(this.selectedTalantId, true, onActionDone));
            }
        }
    }
    
    public void OnShowFullStatsButtonClick()
    {
        ConnectionManager.Instance.LogEvent("Menu", "HeroStatsInfoShow", "Trainer", 0);
		HeroStatsContainer.FullHeroStatInfo.Show();
    }
    
    public void OnShowProfileClick()
    {
        NavigationPanel.Instance.ShowProfile();
    }

    /// <summary>
    /// A failure never redraws the panel; it is logged as an error unless it is AlreadyInProgress.
    /// </summary>
    private void onActionDone(ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            if (context.ErrorCode != ErrorCode.AlreadyInProgress)
            {
                Debug.LogError("Transaction failed, server returned error: '" + context.ErrorCode.ToString() + "'");
            }
        }
        else
        {
            this.updateAll();
        }
    }
	
	/// <summary>
	/// A change in resources only refreshes the hero info block; costs and buttons keep their last
	/// state until the next full update.
	/// </summary>
	private void OnResourcesChanged()
	{
		this.HeroInfoContainer.SetHero(PlayerInfo.ActiveHero);
	}
}
