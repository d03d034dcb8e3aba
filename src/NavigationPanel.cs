/*
 * Switches the main menu between its full-screen panels (world map, tier map, trainer, inventory,
 * blacksmith) and opens its popups, tracking the active panel id and the one before it. Panel
 * changes go through ShowPanel, which hides the old panel, shows the new one, and swaps between
 * the tier map scene and the background scene. The tier map is the one view that keeps this object
 * itself active. GoToMission either jumps straight to a mission on the tier map or, for another
 * tier, runs a coroutine that waits for MainMenuMapLoader to report the tier loaded. Each frame
 * refreshes the shop discount countdown, and while visible the hero info follows PlayerInfo
 * resource changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Connection;

using UnityEngine;
using MiniJSON;

using CymeVik;

public class NavigationPanel : MonoBehaviour
{
    public static NavigationPanel Instance { get; private set; }
    
    /// <summary>
    /// Clears the singleton and drops the static ResourcesChanged subscription, so the static event
    /// no longer refers to a destroyed component.
    /// </summary>
    protected void OnDestroy()
    {
        Instance = null;
        
        PlayerInfo.ResourcesChanged -= OnResourcesChanged;
    }

    public HeroInfoContainer HeroInfoContainer;
    
    public MainMenuTrainerPanel PanelTrainer;
    public InventoryPanel PanelInventory;
    public LevelUpPopup LevelUpPopup;

    public MainMenuChestPopup ChestPopup;
    public MainMenuBlacksmithPanel BlacksmithPanel;

    public MainMenuTopPanel TopPanel;
    
    public WorldMapPanel PanelWorldMap;
    public TierMapPanel PanelTierMap;
    public MainMenuBackgroundScene BackgroundScene;
    
    public GameObject ShopActiveDiscountIndicator;
    public UILabel ShopActiveDiscountTimeLeftLabel;
    
    public GameObject TrainerNewIndicator;
    public GameObject InventoryNewIndicator;

    public MenuButtonLocker BlacksmithLockedIcon;

    public MainMenuRightPanel RightPanel;

    public SettingsPopup SettingsPopup;
    public QuestsPopup DailyQuests;
    public FriendsPopup Friends;
    public ProfilePopup Profile;
    public MailPopup Mail;
    public DailyRewardsPopup DailyRewards;

    /// <summary>
    /// Count doubles as "no panel": GetPanel maps it to null, and activePanel and prevPanel start
    /// with it.
    /// </summary>
    public enum PanelId
    {
        WorldMap,
        TierMap,
        Trainer,
        Inventory,
        Blacksmith,
        Count,
    }

    public PanelId ShowedPanel
    {
        get
        {
            return activePanel;
        }
    }

    public GameObject TierLoadingPanel;

    public MeshRenderer LoaderMeshRenderer;
    
    public DeathAdvicePopup DeathAdvicePopup;
	public GameObject Cheat_RateUsPopupButton;
    
    private PanelId activePanel = PanelId.Count;
    private PanelId prevPanel = PanelId.Count;


    protected void Awake()
    {
        Instance = this;

		// The rate-us cheat button is visible exactly when Utility.CheatsEnabled returns true.
		Cheat_RateUsPopupButton.SetActive( Utility.CheatsEnabled() );
    }
	
	protected void Start()
	{
		TierLoadingPanel.SetActive( false );
		
		LoaderMeshRenderer.sortingOrder = 2;

		// Every panel starts hidden and activePanel is reset to Count, so the first ShowPanel call
		// finds no current panel to hide and treats any target as a change.
		PanelWorldMap.Hide();
		PanelTierMap.Hide();
		PanelTrainer.Hide();
		PanelInventory.Hide();
		ChestPopup.Hide();
		BlacksmithPanel.Hide();
		Friends.Hide();
		Mail.Hide();

		activePanel = PanelId.Count;
	}

    protected void Update()
    {
        UpdateShopsActiveDiscountIndicator();
    }

    /// <summary>
    /// The wait in GoToMissionRoutine ends whether or not the load succeeded, since the flag is set
    /// regardless of success.
    /// </summary>
    private void OnTierLoaded(bool success)
    {
        isLoadingDone = true;  
    }

    public void GoToMission(string MissionId)
    {
        if (String.IsNullOrEmpty(MissionId))
            return;

        MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(MissionId);
        int tier = MainMenuMapLoader.Instance.CurrentTierIndex;
        // ShowPanel(TierMap) runs first in both branches. That keeps this object active, because
        // Unity cannot start a coroutine on an inactive GameObject.
        if (missionInfo.Tier != tier)
        {
            ShowPanel(PanelId.TierMap);
            missionRoutine = GoToMissionRoutine(missionInfo.Tier, MissionId);
            StartCoroutine(missionRoutine);
        }
        else
        {
            ShowPanel(PanelId.TierMap);
            PanelTierMap.GoToMission(MissionId);
        }
    }

    IEnumerator missionRoutine = null;
    bool isLoadingDone;
     
     
    /// <summary>
    /// Shows the loading panel and polls isLoadingDone once per frame until OnTierLoaded sets it.
    /// It then unsubscribes and waits until the end of the frame before hiding the loader and
    /// moving the tier map to the mission. Switching to a non-tier panel meanwhile deactivates this
    /// object, which stops the coroutine, so the handler stays subscribed and the loader stays
    /// visible.
    /// </summary>
    IEnumerator GoToMissionRoutine(int tier, string missionId)
    {
        TierLoadingPanel.SetActive( true );
        isLoadingDone = false;
        
        MainMenuMapLoader.Instance.OnTierLoaded += OnTierLoaded;
        MainMenuMapLoader.Instance.SetCurrentTier( tier, missionId );
        
        while(!isLoadingDone)
        {
            yield return 0;
        }
        
        MainMenuMapLoader.Instance.OnTierLoaded -= OnTierLoaded;
        
        yield return new WaitForEndOfFrame();
        
        TierLoadingPanel.SetActive( false );
        ShowPanel(PanelId.TierMap);
        PanelTierMap.GoToMission(missionId);
        missionRoutine = null;
    }
    
    public void ShowTrainer()
    {
        ShowPanel(PanelId.Trainer);
    }
	
    public void ShowTierMap ()
    {
        ShowPanel(PanelId.TierMap);
    }

    public void UpdateNewIndicators()
    {
        // Each badge is lit when the hero has talents to upgrade or the inventory holds more
        // powerful items.
        TrainerNewIndicator.SetActive(PlayerInfo.ActiveHero.HasTalentsToUpgrade());
        InventoryNewIndicator.SetActive(PanelInventory.HasMorePowerfulItems());
        RightPanel.UpdateNewIndicators();
    }

    void UpdateButtonsLock()
    {
        BlacksmithLockedIcon.SetLocked(!PlayerInfo.ActiveHero.CanUseBlacksmith());
    }
    
    public void UpdateShopsActiveDiscountIndicator()
    {
        string discountId = PlayerInfo.Instance.GetNearestActiveDiscount();
        if (!String.IsNullOrEmpty(discountId))
        {
            DateTime t = PlayerInfo.Instance.ActiveDiscounts[discountId];
            // The label shows whole hours rather than days. For example, 1 day 2 h 5 min 9 s left
            // gives TotalHours 26.09, which is floored to "26 : 05 : 09".
            TimeSpan diff = t - DateTime.Now;
            
            ShopActiveDiscountTimeLeftLabel.text = String.Format("{0} : {1:D2} : {2:D2}",
                                 Mathf.FloorToInt((float)diff.TotalHours),
                                 diff.Minutes,
                                 diff.Seconds);

            ShopActiveDiscountIndicator.SetActive(true);
        }
        else
        {
            ShopActiveDiscountIndicator.SetActive(false);
        }
    }

    public void ShowInventory()
    {
        ShowPanel(PanelId.Inventory);
    }
    
    /// <summary>
    /// Passed to the shop popup as its close callback, restoring the tokens panel only when the
    /// tier map is the current panel.
    /// </summary>
    private void onShopClosed()
    {
        TopPanel.ShowTokensPanel(activePanel == PanelId.TierMap);
    }

    public void ShowShop()
    {
        // Opens the shop on the category of the item behind the nearest active discount. With no
        // discount, or no matching discount or item info, it falls back to Packs.
        string discountId = PlayerInfo.Instance.GetNearestActiveDiscount();
        ItemsDB.ShopDiscountInfo discount = String.IsNullOrEmpty(discountId) ? null : ItemsDB.GetShopDiscountInfo(discountId);
        ItemsDB.ShopItemInfo shopItem = discount != null ? ItemsDB.GetShopItem(discount.ShopItemId) : null;
        ItemsDB.ShopCategory category = shopItem != null ? shopItem.Category : ItemsDB.ShopCategory.Packs;

        TopPanel.ShowTokensPanel(false);
        
        ShowShopInCategory(category, false);
    }

    public void ShowShopInCategory(ItemsDB.ShopCategory cat, bool locked = false)
    {
        TopPanel.ShowTokensPanel(false);
        
        PopupWindowManager.Instance.ShowShop(cat, locked, onShopClosed);
    }
    
    public void ShowPrevPanel()
    {
        // Falls back to the tier map when no panel has been shown before.
        if (prevPanel != PanelId.Count)
            ShowPanel(prevPanel);
        else
            ShowTierMap ();
    }

    private MainMenuPanelBase GetPanel(PanelId id)
    {
        switch (id)
        {
            case PanelId.WorldMap:
                return PanelWorldMap;
            case PanelId.TierMap:
                return PanelTierMap;
            case PanelId.Trainer:
                return PanelTrainer;
            case PanelId.Inventory:
                return PanelInventory;
            case PanelId.Blacksmith:
                return BlacksmithPanel;
            case PanelId.Count:
                return null; 
            default:
                Debug.LogError("Unknown panelId : " + id + "!");
                return null;
        }
    }
    
    /// <summary>
    /// Calling it for the panel already shown changes nothing but the tokens panel. When the tier
    /// map is shown, this object is shown too, subscribing to resource changes. Any other panel
    /// deactivates this object and the map loader and brings up the background scene instead.
    /// </summary>
    private void ShowPanel(PanelId newPanel)
    {
        if (activePanel != newPanel)
        {
            prevPanel = activePanel;
            if (GetPanel(activePanel) != null)
            {
                GetPanel(activePanel).Hide();
            }
            if (GetPanel(newPanel) != null)
            {
                GetPanel(newPanel).Show();
            }

            if (newPanel == PanelId.TierMap)
            {
                BackgroundScene.Hide();
                MainMenuMapLoader.Instance.Show();
                Show();

                TopPanel.TokensPanel.SetActive(true);
            }
            else if (newPanel != PanelId.TierMap)
            {
                BackgroundScene.Show();
                MainMenuMapLoader.Instance.Hide();
                Hide();

                TopPanel.TokensPanel.SetActive(false);
            }

            // activePanel is updated last, after the old panel has been looked up and hidden
            // through it.
            activePanel = newPanel;
        }
        
        TopPanel.ShowTokensPanel(activePanel == PanelId.TierMap);
    }

    public void ShowSettings()
    {
        SettingsPopup.Show();
    }
    
    public void Hide ()
    {
        // Deactivates this object and stops following resource changes. Show below subscribes
        // again.
        gameObject.SetActive(false);
        
        PlayerInfo.ResourcesChanged -= OnResourcesChanged;
    }
    
    public void Show ()
    {
        // Refreshes the badges, the blacksmith lock and the hero info before becoming visible, so
        // they reflect current state at once.
        ConnectionManager.Instance.LogScreen("MainMenu");
        UpdateNewIndicators();
        UpdateButtonsLock();
        
        PlayerInfo.ResourcesChanged += OnResourcesChanged;
        OnResourcesChanged();

        gameObject.SetActive(true);
    }

    public void ShowQuests()
    {
        DailyQuests.Show();
    }

    public void HideQuests()
    {
        DailyQuests.Hide();
    }

    public void ShowFriends()
    {
        Friends.Show();
    }

    public void ShowMail()
    {
        Mail.Show();
    }

    public void ShowProfile()
    {
        Profile.Show();
    }
    
    public void ShowDailyRewards()
    {
        DailyRewards.Show();
    }

    public void ShowWorldMap()
    {
        ShowPanel(PanelId.WorldMap);
    }

    #region OnClick

    public void onMapButtonClick()
    {
        ShowWorldMap();
    }

    public void onFightButtonClick()
    {
        ConnectionManager.Instance.LogEvent("MainMenu", "MMFightPressed", String.Empty, 0);
        // Logs the analytics event before the tier map jumps to the last mission.
        PanelTierMap.GoToLastMission();
    }

    #endregion

    public void ShowBlacksmith()
    {
        ShowPanel(PanelId.Blacksmith);
    }

    /// <summary>
    /// Shows the blacksmith panel first, then selects the upgrade container. When no item is given,
    /// -1 is passed instead of an item guid.
    /// </summary>
    public void ShowBlacksmithOnUpgrade(InventoryItem item = null)
    {
        ShowBlacksmith();
        BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.Upgrade,
            item != null ? item.ItemGuid : -1);
    }

    public void ShowBlacksmithOnDisassemble(InventoryItem item)
    {
        ShowBlacksmith();
        BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.Disassemble,
            item != null ? item.ItemGuid : -1);
    }

    public void ShowBlacksmithOnMergeResources(InventoryItem item)
    {
        ShowBlacksmith();
        BlacksmithPanel.SwitchContainer(MainMenuBlacksmithPanel.ContainerType.MergeResources,
            item != null ? item.ItemGuid : -1);
    }

    public void ShowLevelUpPopup()
    {
        // The Shown check keeps a second call from re-showing a popup that is already open.
        if (!LevelUpPopup.Shown)
            LevelUpPopup.Show();
    }
	

	public void Cheat_ShowRateUsPopup()
	{
		PopupWindowManager.Instance.RateUsPopup.Show( new RateUsPoup.RateUsPoupContext() );
	}

    
    /// <summary>
    /// Pushes the active hero into the hero info block on every PlayerInfo resource change, and
    /// once directly from Show.
    /// </summary>
    private void OnResourcesChanged()
    {
        HeroInfoContainer.SetHero(PlayerInfo.ActiveHero);
    }
}
