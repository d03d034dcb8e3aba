/*
 * Advice popup with five buttons, each pointing to a way to get stronger; a button is enabled only
 * when its advice applies, and an overlay covers each disabled one. Show logs an event, activates
 * the object and checks each condition against the active hero. Every click handler logs its own
 * event tagged with TierMapPanel.LastMissionId, hides the popup and then opens the matching panel
 * or mission. All checks read PlayerInfo.ActiveHero, so an active hero must exist when Show is
 * called.
 */
using UnityEngine;
using CymeVik;
using System.Collections.Generic;
using System;

public class DeathAdvicePopup : MonoBehaviour
{
    public UIButton TrainerButton;
    public UIButton EquipmentButton;
    public UIButton PotionsButton;
    public UIButton BlacksmithButton;
    public UIButton MoreExpButton;

    public GameObject TrainerButtonOverlay;
    public GameObject EquipmentButtonOverlay;
    public GameObject PotionsButtonOverlay;
    public GameObject BlacksmithButtonOverlay;
    public GameObject MoreExpButtonOverlay;

    public void Show()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupShow", TierMapPanel.LastMissionId, 0);
        gameObject.SetActive(true);
        SetupButton(TrainerButton, TrainerButtonOverlay, PlayerInfo.ActiveHero.HasTalentsToUpgrade());
        SetupButton(EquipmentButton, EquipmentButtonOverlay, NavigationPanel.Instance.PanelInventory.HasMorePowerfulItems());
      SetupButton(PotionsButton, PotionsButtonOverlay, NeedToBuyPotions());
      SetupButton(BlacksmithButton, BlacksmithButtonOverlay, NeedToUpgradeEquipment());
        // The previous-mission advice is always offered, whatever the hero's state.
        SetupButton(MoreExpButton, MoreExpButtonOverlay, true);
    }

    void HidePopup()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the button and its overlay in opposite states: an enabled button hides its overlay,
    /// and a disabled one shows it.
    /// </summary>
    void SetupButton(UIButton button, GameObject inactiveOverlay, bool isEnabled)
    {
        button.isEnabled = isEnabled;
        inactiveOverlay.SetActive(!isEnabled);
    }

    /// <summary>
    /// Returns true when no potions are equipped at all, or when any equipped potion has a count of
    /// zero. For example, two potions with counts 3 and 0 give true.
    /// </summary>
    bool NeedToBuyPotions()
    {
        List<HeroStats.EquippedPotionInfo> equippedPotions = PlayerInfo.ActiveHero.GetEquippedPotions();
        if (equippedPotions.Count == 0)
            return true;
        foreach (HeroStats.EquippedPotionInfo potion in equippedPotions)
        {
            if (potion.Count == 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Walks every equipment slot type and returns true at the first upgradeable equipped item
    /// whose upgrade settings for its level need no more of their resource rarity than the
    /// inventory holds. Empty slots and items that can't be upgraded are skipped.
    /// </summary>
    bool NeedToUpgradeEquipment()
    {
        foreach (EquipmentSlot.SlotType slotType in Enum.GetValues(typeof(EquipmentSlot.SlotType)))
        {
            EquipmentItem item = PlayerInfo.ActiveHero.EquippedItem(slotType);
            if (item == null || !item.IsUpgradeable)
                continue;
            var upgradeSettings = ItemsDB.GetUpgradeSettings(item.Level);
            var availableResource = PlayerInfo.Inventory.GetAvailableResourceCount(upgradeSettings.ResourceRarity);
            if (availableResource >= upgradeSettings.ResourceCount)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gives the parent mission of the hero's last campaign mission. If MissionsDB has no info for
    /// that mission, the last mission id itself is returned.
    /// </summary>
    string GetEasierMissionId()
    {
        string lastMission = PlayerInfo.ActiveHero.CampaignInfo.GetLastCampaignMission();
        MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(lastMission);
        return missionInfo != null ? missionInfo.ParentMissionId : lastMission;
    }

    public void OnCloseButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupClose", TierMapPanel.LastMissionId, 0);
        HidePopup();
    }

    public void OnTrainerButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupTalents", TierMapPanel.LastMissionId, 0);
        HidePopup();
        NavigationPanel.Instance.ShowTrainer();
    }

    public void OnEquipmentButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupInventory", TierMapPanel.LastMissionId, 0);
        HidePopup();
        NavigationPanel.Instance.ShowInventory();
    }

    public void OnPotionsButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupPots", TierMapPanel.LastMissionId, 0);
        HidePopup();
        NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Potions, false);
    }

    public void OnBlacksmithButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupBlacksmith", TierMapPanel.LastMissionId, 0);
        HidePopup();
        NavigationPanel.Instance.ShowBlacksmith();
    }

    public void OnMoreExpButtonClick()
    {
        Connection.ConnectionManager.Instance.LogEvent("Menu", "DeathAdvicePopupPrevMission", TierMapPanel.LastMissionId, 0);
        HidePopup();
        // Navigation is skipped when the resolved id is null or empty; the popup stays hidden
        // either way.
        string missionId = GetEasierMissionId();
        if (!string.IsNullOrEmpty(missionId))
            NavigationPanel.Instance.GoToMission(missionId);
    }
}
