/*
 * Shows the details of one campaign mission and launches it. ShowPopup resets the random-drop
 * paging, makes the popup visible and fills the name, description, recommended and current CP,
 * energy cost, fixed reward and one page of random drops from MissionsDB. Launching passes a chain
 * of gates: onPlayButtonClick checks inventory space and minimum level, StartMission checks
 * energy, CheckStartMissionHints may offer up to three detours, and CheckTutorialBeforeStart may
 * play a tutorial. GameLoader starts the mission only when every gate passes; a detour or a
 * tutorial hides the popup and tells the tier map instead.
 */
using UnityEngine;
using System;
using MainMenu.ItemsEnumerable;

public class MissionDetailsPopup : MonoBehaviour
{
    public UILabelWithShadow MissionNameLabel;
    public UILabel MissionDescriptionLabel;
    public UILabel RecomendedCpLabel;
    public UILabel YourCpLabel;

    public UILabel CommonRewardsGoldText;
    public UILabel CommonRewardsExperienceText;
    public MainMenu.ItemsEnumerable.RewardInfoSlot CommonRewardsItemSlot;

    public RewardInfoSlot[] RandomRewardsItemsSlots;

    public UILabel CampaignEnergyCostLabel;

    public GameObject CheatCompleteButton;

    /// <summary>
    /// Set by updateMissionInfo, and SelectedMissionId reads through it, so ShowPopup must have run
    /// before any button handler that logs or looks up the mission.
    /// </summary>
    MissionBase selectedMission;
    /// <summary>
    /// Index of the first random drop on the current page. OnShowNextRandomRewardsButtonClick
    /// advances it by one page, and ShowRandomDrop folds it back into range.
    /// </summary>
    private int RandomRewardsItemsOffset;

    public string SelectedMissionId
    {
        get
        {
            return selectedMission.MissionId;
        }
    }

    /// <summary>
    /// Records whether Show or Hide ran last; toggling the GameObject directly does not change it.
    /// </summary>
    public bool Shown
    {
        get;
        private set;
    }

    public void Show()
    {
        Shown = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        Shown = false;
        gameObject.SetActive(false);
    }

    public void ShowPopup(MissionBase mission)
    {
        // Paging restarts at the first drop for each mission shown, and the offset has to be reset
        // before updateMissionInfo draws the drops.
        RandomRewardsItemsOffset = 0;
        Show();
        updateMissionInfo(mission);
        Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoShow", SelectedMissionId);
    }

    protected void Start()
    {
        // The cheat button appears only when Utility.CheatsEnabled is true.
        CheatCompleteButton.SetActive(Utility.CheatsEnabled());
    }

    /// <summary>
    /// Unlike Hide, this also notifies the tier map that the popup closed. The back button and
    /// every start path that does not launch the mission use it.
    /// </summary>
    void HidePopup()
    {
        Hide();
        NavigationPanel.Instance.PanelTierMap.OnMissionPopupClosed();
    }

    void updateMissionInfo(MissionBase mission)
    {
        // The mission is stored before the lookup, so SelectedMissionId names it even when its
        // info is missing. In that case the method logs and returns, leaving the labels from the
        // previous mission on screen.
        selectedMission = mission;
        var missionInfo = MissionsDB.Instance.GetMissionInfo(mission.MissionId);
        if(missionInfo == null)
        {
            Debug.LogError("MissionId '" + mission.MissionId + "' not found!");
            return;
        }
        
        MissionNameLabel.text = CymeVik.Localization.LocalizedMissionName(mission.MissionId);
        MissionDescriptionLabel.text = CymeVik.Localization.LocalizedMissionDescription(mission.MissionId);

        updateRecomendedCP();

        initCampaignMissionInfo();
    }

    private void updateRecomendedCP()
    {
        var missionInfo = MissionsDB.Instance.GetMissionInfo(SelectedMissionId);
        // A missing entry becomes -1, and any value not above zero is shown as ???.
        var recommendedCP = (missionInfo != null) ? missionInfo.RecommendedCp : -1;
        RecomendedCpLabel.text = string.Format(CymeVik.Localization.LocalizedString("UI_MISSION_RECOMENDED_CP"), (recommendedCP > 0) ? recommendedCP.ToString() : "???");

        var playerCP = PlayerInfo.ActiveHero.CombatPoints;
        // Picks the normal or the lower-CP text by comparing the hero's CP with the recommended
        // value; with -1 for a missing entry, any non-negative CP gets the normal text.
        YourCpLabel.text = string.Format((playerCP >= recommendedCP) ? CymeVik.Localization.LocalizedString("UI_MISSION_YOUR_CP") : CymeVik.Localization.LocalizedString("UI_MISSION_YOUR_CP_LESS"), playerCP.ToString());
    }

    void initCampaignMissionInfo()
    {
        CampaignEnergyCostLabel.gameObject.SetActive(true);
        // The lookup is not null-checked here because updateMissionInfo has already returned when
        // the entry is missing.
        CampaignEnergyCostLabel.text = MissionsDB.Instance.GetMissionInfo(selectedMission.MissionId).EnergyCost.ToString();

        ShowCommonRewards();
        ShowRandomDrop();
    }

    void ShowCommonRewards()
    {
        // A mission without rewards data falls back to a default-constructed MissionRewardsData,
        // so the gold and experience labels still get values.
        var rewards = MissionsDB.Instance.GetMissionRewardsData(selectedMission.MissionId);
        if(rewards == null)
        {
            rewards = new MissionsDB.MissionRewardsData();
        }

        //1) Set Common Rewards
        CommonRewardsGoldText.text = rewards.Gold.ToString();
        CommonRewardsExperienceText.text = rewards.Experience.ToString();

        //2) Find Item in Heroes Rewards
        var isAccomplished = PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(selectedMission.MissionId);
        // Missions the hero has already accomplished read their fixed item from GetHeroRewards2,
        // and others read it from GetHeroRewards. Only the first entry is shown, and a null or
        // empty list leaves the slot blank.
        var missionRewards = isAccomplished ? MissionsDB.Instance.GetHeroRewards2(PlayerInfo.ActiveHero.HeroId, selectedMission.MissionId)
                : MissionsDB.Instance.GetHeroRewards(PlayerInfo.ActiveHero.HeroId, selectedMission.MissionId);
        if (missionRewards != null && missionRewards.Count > 0)
        {
            CommonRewardsItemSlot.Init(new RewardInfoSlotAdapter(new ItemsDB.RewardItemInfo
            {
                ItemId = missionRewards[0].ItemId,
                Rarity = missionRewards[0].Rarity,
                Count = missionRewards[0].Count
            }));
        }
        else
        {
            CommonRewardsItemSlot.Init(new RewardInfoSlotAdapter());
        }
    }

    /// <summary>
    /// Fills the slots with a window of the random drops that starts at RandomRewardsItemsOffset
    /// and wraps past the end. Example with 5 drops and 3 slots: offset 0 shows drops 0, 1, 2; the
    /// next page has offset 3 and shows 3, 4, 0; the page after has offset 6, which folds to 1 and
    /// shows 1, 2, 3.
    /// </summary>
    void ShowRandomDrop()
    {
        int slotsCount = RandomRewardsItemsSlots.Length;
        var missionRewards = MissionsDB.Instance.GetRewards(SelectedMissionId, true);
        int randomRewardsCount = missionRewards.Count;
        //Checking the offset
        if(RandomRewardsItemsOffset > 0)
        {
            if(randomRewardsCount <= slotsCount)
            {
                RandomRewardsItemsOffset = 0;
            }
            else
            {
                RandomRewardsItemsOffset = RandomRewardsItemsOffset % randomRewardsCount;
            }
        }

        for (int i = 0; i < slotsCount; ++i)
        {
            int rewardIndex = RandomRewardsItemsOffset + i;
            if (rewardIndex >= randomRewardsCount)
            {
                // An index past the end wraps to the start only while it stays below the offset,
                // so no drop appears twice on one page. Beyond that the index becomes -1 and the
                // slot is cleared. With 2 drops, 3 slots and offset 0, the third slot gets index
                // 2, which is not below 2, so it stays empty.
                rewardIndex = rewardIndex < randomRewardsCount + RandomRewardsItemsOffset ? rewardIndex - randomRewardsCount : -1;
            }

            if (rewardIndex >= 0)
            {
                var trueReward = missionRewards[rewardIndex];
                var itemDataToShow = ItemsDB.GetItemData(trueReward.ItemId);
                // For upgradeable items MaxValue is read as the rarity and the shown count is 1.
                // Other items keep their stored Rarity and show MaxValue as the amount. An item
                // with no data counts as not upgradeable.
                var upgradeableItem = (itemDataToShow != null) && ((itemDataToShow.ItemType & InventoryItem.Type.Upgradeable) != 0);
                ItemsDB.Rarity rarity = (ItemsDB.Rarity)(upgradeableItem ? (int)trueReward.MaxValue : (int)trueReward.Rarity); //MaxValue for random drop means the maximum rarity
                var itemCurrencyValue = upgradeableItem ? 1 : (int)trueReward.MaxValue;
                RandomRewardsItemsSlots[i].Init(new RewardInfoSlotAdapter(new ItemsDB.RewardItemInfo { ItemId = trueReward.ItemId, Rarity = rarity, Count = itemCurrencyValue }));
            }
            else
            {
                RandomRewardsItemsSlots[i].Init(new RewardInfoSlotAdapter(null));
            }
        }
    }

   

    /// <summary>
    /// Runs the pre-start hints in a fixed order: survival tokens at their cap; then, for heroes at
    /// level 9 or below, an affordable talent upgrade and an empty equipment slot the hero can
    /// fill. Confirming a hint navigates to the matching screen and reports false. Skipping it
    /// calls this method again with that hint's ignore flag set, so the next hint is checked.
    /// onCheckResult gets true only when no hint is shown, and it is called from a popup callback
    /// whenever one is.
    /// </summary>
    public static void CheckStartMissionHints(Action<bool> onCheckResult, bool ignoreSurvivalTickets = false, bool ignoreTrainerHint = false, bool ignoreEquipmentHint = false)
    {
        var hero = PlayerInfo.ActiveHero;
        if(!ignoreSurvivalTickets && PlayerInfo.ActiveHero.SurvivalTokens >= PlayerInfo.ActiveHero.MaxSurvivalTokens)
        {
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SURVIVAL_TOKENS_LIMIT_HEADER"),
                                                      CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SURVIVAL_TOKENS_LIMIT_MESSAGE"),
                                                      CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SURVIVAL_TOKENS_LIMIT_CONFIRM"),
                                                      CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SKIP_BUTTON"),
                                                      (result) =>
            {
                if (result)
                {
                    NavigationPanel.Instance.GoToMission(PlayerInfo.ActiveHero.CampaignInfo.GetLastSurvivalMission());
                    onCheckResult(false);
                }
                else
                {
                    CheckStartMissionHints(onCheckResult, true, ignoreTrainerHint, ignoreEquipmentHint);
                }
            }));
            return;
        }
        if (hero.Level <= 9)
        {
            // The talent hint is skipped while a talent upgrade is already running. It fires on
            // the first talent that can be upgraded at a cost the player's gold covers.
            if (!ignoreTrainerHint && !PlayerInfo.ActiveHero.IsUpgradingTalent())
            {
                bool hasUpgrade = false;
                foreach (HeroStats.TalantId talent in Enum.GetValues(typeof(HeroStats.TalantId)))
                {
                    if (hero.CanUpgradeTalant(talent) && PlayerInfo.Instance.Gold >= hero.UpgradeTalantCost(talent))
                    {
                        hasUpgrade = true;
                        break;
                    }
                }
                if (hasUpgrade)
                {
                    PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_TALENT_UPGRADE_AVAILABLE_HEADER"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_TALENT_UPGRADE_AVAILABLE_MESSAGE"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_TALENT_UPGRADE_AVAILABLE_CONFIRM"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SKIP_BUTTON"),
                                                                                              (result) =>
		            {
		                if (result)
		                {
		                    NavigationPanel.Instance.ShowTrainer();
                            onCheckResult(false);
		                }
		                else
		                {
		                    CheckStartMissionHints(onCheckResult, ignoreSurvivalTickets, true, ignoreEquipmentHint);
		                }
		            }));
		            return;
		        }
            }
            if (!ignoreEquipmentHint)
            {
                bool hasBetterEquipment = false;
                foreach (var rawItem in PlayerInfo.Inventory.Items)
                {
                    if ((rawItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                    {
                        var equipItem = rawItem as EquipmentItem;
                        var slot = EquipmentSlot.GetSlotTypeForItem(equipItem.Data.ItemType);
                        // An upgradeable item counts when its slot is empty and the hero can equip
                        // it there; for a Rings1 item, Rings2 must be empty as well.
                        if (hero.EquippedItem(slot) == null &&
                            (slot != EquipmentSlot.SlotType.Rings1 || hero.EquippedItem(EquipmentSlot.SlotType.Rings2) == null) &&
                            hero.CanEquipItem(equipItem, slot))
                        {
                            hasBetterEquipment = true;
                            break;
                        }
                    }
                }
                if (hasBetterEquipment)
                {
                    PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_ITEM_EQUIP_AVAILABLE_HEADER"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_ITEM_EQUIP_AVAILABLE_MESSAGE"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_ITEM_EQUIP_AVAILABLE_CONFIRM"),
                                                                                              CymeVik.Localization.LocalizedString("UI_START_MISSION_TIP_SKIP_BUTTON"),
		                                                                                      (result) =>
		            {
		                if (result)
		                {
		                    NavigationPanel.Instance.ShowInventory();
                            onCheckResult(false);
		                }
		                else
		                {
		                    CheckStartMissionHints(onCheckResult, ignoreSurvivalTickets, ignoreTrainerHint, true);
		                }
		            }));
		            return;
		        }
            }
        }
        onCheckResult(true);
    }

    void StartMission(bool ignoreTrainerHint = false, bool ignoreEquipmentHint = false)
    {
        var missionId = SelectedMissionId;
        var missionInfo = MissionsDB.Instance.GetMissionInfo(missionId);
        // Energy is checked before any hint, so a hero short of energy gets the energy popup while
        // this popup stays open.
        if (missionInfo.EnergyCost > PlayerInfo.ActiveHero.EnergyPoints)
        {
            PopupWindowManager.Instance.EnergyPopup.Show(new EnergyPopup.PopupContext());
            return;
        }

        CheckStartMissionHints((result) =>
        {
            // The tutorial check, which may start a tutorial, runs only after all hints have
            // passed; a false from either path hides the popup.
            if(result && CheckTutorialBeforeStart(missionId))
            {
                StartMissionImmediately(missionId);
            }
            else
            {
                HidePopup();
            }
        });
        
    }

    bool CheckTutorialBeforeStart(string missionId)
    {
        // Play is called only when the potion tutorial is needed, and a tutorial that starts
        // blocks the launch.
        if(Tutorial.TutorialManager.MainMenu.CheckNeedTutorial(Tutorial.MenuTotorials.Potion) && Tutorial.TutorialManager.MainMenu.Play(Tutorial.MenuTotorials.Potion))
        {
            return false;
        }
        return true;
    }

    public void StartMissionImmediately(string missionId)
    {
        GameLoader.StartMission(missionId);
    }
    public void onBackButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoBack", SelectedMissionId);
        HidePopup();
    }
    /// <summary>
    /// Answer to the full-inventory prompt: both choices are logged and confirming opens the
    /// inventory; the mission is not started either way.
    /// </summary>
    private void OnInventoryIsFullConfirmation(bool result)
    {
        if(result)
        {
            Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsFree", SelectedMissionId);
            NavigationPanel.Instance.ShowInventory();
        }
        else
        {
            Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsCancel", SelectedMissionId);
        }
    }
    public void onPlayButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "MissionInfoPlay", SelectedMissionId);
        // A full inventory stops the launch before the level and energy checks.
        if(PlayerInfo.Inventory.IsInventoryFull)
        {
            Connection.ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsShow", SelectedMissionId);
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_HEADER"),
                                                                                      CymeVik.Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_MESSAGE"),
                                                                                      CymeVik.Localization.LocalizedString("UI_INVENTORY_IS_FULL_POPUP_CONFIRM_BUTTON"),
                                                                                      CymeVik.Localization.LocalizedString("UI_BTN_CANCEL"),
                                                                                      OnInventoryIsFullConfirmation));
            return;
        }

        var missionInfo = MissionsDB.Instance.GetMissionInfo(SelectedMissionId);
        if (missionInfo != null && PlayerInfo.ActiveHero.Level < missionInfo.MinLevel)
        {
            // The required level is shown as MinLevel + 1, so a MinLevel of 9 reads as 10, while
            // the comparison above uses the stored value.
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), string.Format(CymeVik.Localization.LocalizedString("UI_START_MISSION_NOT_ENOUGH_LEVEL"), missionInfo.MinLevel + 1), null));
            return;
        }

        StartMission();
    }

    public void OnShowNextRandomRewardsButtonClick()
    {
        // Moves to the next page; ShowRandomDrop then wraps or resets the offset as needed.
        RandomRewardsItemsOffset += RandomRewardsItemsSlots.Length;
        ShowRandomDrop();
    }

    public void onHackCompleteButtonClick()
    {
    }



    private enum DifficultyLevel
    {
        Easy,
        Normal,
        Hard,
        None
    }
}
