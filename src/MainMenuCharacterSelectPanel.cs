/*
 * Character selection screen that shows a window of HeroContainers.Length slots onto the player's
 * hero list, starting at firstVisibleHeroIndex. Slots past the last hero offer hero creation while
 * below AvailableHeroesSlotsCount, and a slot purchase beyond it. updateAll redraws every slot,
 * the scroll buttons and the selected-hero panel, and opens the create popup when the player has
 * no heroes. Play sends SetActiveHero, then initializes the purchase manager and loads the main
 * menu scene. Buying a slot and deleting a hero both end in OnConnectionActionDone, which clears
 * the selection and redraws.
 */
using Common;
using Connection;
using UnityEngine;
using MainMenu.Inventory;
using CymeVik;
using Localization = CymeVik.Localization;

public class MainMenuCharacterSelectPanel : MonoBehaviour
{
    public MainMenuCharacterCreatePopup CreateCharacterPopup;
    public MainMenuCharacterSelectHeroContainer[] HeroContainers;
    public GameObject HeroesLayer;
    public MainMenuBackgroundScene BackgroundScene;

    [Header("Selected hero info")]
    public UITexture SelectedHeroModel;
    public GameObject SelectHeroLabel;
    public GameObject SelectedHeroInfoContainer;
    public UILabel SelectedNameLabel;
    public UILabel SelectedClassLabel;
    public UILabel SelectedLevelLabel;
    public UILabel SelectedCPLabel;

    [Header("Buttons")]
    public UIButton ButtonScrollLeft;
    public UIButton ButtonScrollRight;
    public UIButton ButtonPlay;
    public UIButton ButtonDeleteCharacter;
    public GameObject CheatDeleteAllButton;

    public InventoryHeroSkeletonAnimation HeroAvatar;
    public SettingsPopup SettingsPopup;

    private int firstVisibleHeroIndex = 0;
    /// <summary>
    /// Absolute index into the hero list, not a slot index. A value of -1 means no hero is
    /// selected.
    /// </summary>
    private int selectedHeroIndex = -1;

    protected void Awake()
    {
        if (AudioManager.Instance)
            AudioManager.Instance.UISoundList = gameObject.GetComponent<UISoundList>();
    }

    protected void Start()
    {
        Connection.ConnectionManager.Instance.LogScreen("CharacterSelect");

        this.BackgroundScene.Show();
        // Subscribed before updateAll can open the popup, so the popup's close result reaches this
        // panel.
        this.CreateCharacterPopup.OnPopupClosed += onCreateHeroPopupClosed;
        this.CreateCharacterPopup.HidePopup();
        this.SettingsPopup.HidePopup();

        if (PlayerInfo.Instance != null)
        {
            if (PlayerInfo.Instance.ActiveHeroIndex >= 0 &&
                PlayerInfo.Instance.ActiveHeroIndex < PlayerInfo.Instance.Heroes.Count)
            {
                selectedHeroIndex = PlayerInfo.Instance.ActiveHeroIndex;

                // When the active hero is on the first page, the window starts at 0. Otherwise it
                // starts at that hero, clamped so the last page stays full: with 4 slots and 10
                // heroes, active hero 7 gives min(7, 6) = 6, so heroes 6 to 9 are shown.
                if (selectedHeroIndex < HeroContainers.Length)
                    firstVisibleHeroIndex = 0;
                else
                    firstVisibleHeroIndex = Mathf.Min(selectedHeroIndex,
                            PlayerInfo.Instance.Heroes.Count - HeroContainers.Length);
            }
        }

        updateAll();

        CheatDeleteAllButton.SetActive(Utility.CheatsEnabled());
    }



    private void updateAll()
    {
        int count = PlayerInfo.Instance != null ? PlayerInfo.Instance.Heroes.Count : 0;
        int slotsCount = PlayerInfo.Instance != null ? PlayerInfo.Instance.AvailableHeroesSlotsCount : 0;

        for (int i = 0, cnt = HeroContainers.Length; i < cnt; i++)
        {
            int heroIndex = i + firstVisibleHeroIndex;

            // Indices past the hero list get no hero, and such a slot is locked when its index is
            // also at or past the owned slot count. With 3 heroes, 5 slots and the window at 4,
            // index 4 shows create and indices 5 and up show buy.
            HeroStats heroStats = heroIndex < count ? PlayerInfo.Instance.Heroes[heroIndex] : null;

            HeroContainers[i].Setup(heroStats, this.selectedHeroIndex == heroIndex,
                heroStats == null && heroIndex >= slotsCount
                );
        }

        ButtonScrollLeft.isEnabled = canScrollLeft();
        ButtonScrollRight.isEnabled = canScrollRight();

        updateSelectedInfo();

        if (PlayerInfo.Instance != null)
        {
            // With no heroes, this panel hides itself and the create popup takes over.
            if (PlayerInfo.Instance.Heroes.Count == 0)
            {
                showCreateCharacterPopup();
            }
        }
    }

    private void updateSelectedInfo()
    {
        // An out-of-range index, including -1, shows the prompt label, disables play and delete,
        // and clears the avatar model.
        if (selectedHeroIndex >= 0 && selectedHeroIndex < PlayerInfo.Instance.Heroes.Count)
        {
            SelectedHeroInfoContainer.SetActive(true);
            SelectHeroLabel.gameObject.SetActive(false);
            HeroStats hs = PlayerInfo.Instance.Heroes[selectedHeroIndex];
            SelectedNameLabel.text = hs.HeroName;
            SelectedClassLabel.text = Localization.GetHeroClassName(hs.HeroId);
            SelectedLevelLabel.text = string.Format(Localization.LocalizedString("UI_CHAR_SELECT_HERO_LEVEL"), hs.Level + 1);
            SelectedCPLabel.text = string.Format(Localization.LocalizedString("UI_CHAR_SELECT_HERO_CP"), hs.CombatPoints);
            this.ButtonPlay.isEnabled = true;
            this.ButtonDeleteCharacter.isEnabled = true;
            this.HeroAvatar.SetHeroModel(new NotUpdatableHerosStatsProvider(hs), true, 1);
        }
        else
        {
            SelectedHeroInfoContainer.SetActive(false);
            SelectHeroLabel.gameObject.SetActive(true);
            this.ButtonPlay.isEnabled = false;
            this.ButtonDeleteCharacter.isEnabled = false;
            this.HeroAvatar.SetHeroModel(null);
        }
    }

    private void showCreateCharacterPopup()
    {
        // The panel stays inactive while the popup is open, and onCreateHeroPopupClosed
        // reactivates it.
        this.gameObject.SetActive(false);
        this.CreateCharacterPopup.ShowPopup();
    }

    private bool canScrollLeft()
    {
        return firstVisibleHeroIndex > 0;
    }

    private bool canScrollRight()
    {
        // The + 1 lets the window reach one slot past the last hero, so a create or buy slot can
        // be shown. With 4 slots and 4 heroes starting at 0, 4 < 5 allows scrolling right.
        return PlayerInfo.Instance != null &&
            firstVisibleHeroIndex + HeroContainers.Length < PlayerInfo.Instance.Heroes.Count + 1;
    }

    private void OnSetActiveHeroDone(ConnectionHandlerContext context)
    {
        if (context.Success)
        {
            Connection.ConnectionManager.Instance.ShowLoader();

            // The callback is assigned before initialization starts, so it is already in place
            // whenever initialization finishes. The loader shown above stays up until the callback
            // runs.
            PurchaseManager.Instance.OnInitialized = OnPurchaseManagerInitialized;
            PurchaseManager.Instance.InitializeAfterLogin();
        }
        else
        {
            Debug.LogError("Failed to set active hero, server returned error: " + context.ErrorCode);
        }
    }

    private void OnPurchaseManagerInitialized()
    {
        ConnectionManager.Instance.HideLoader();
        Connection.ConnectionManager.Instance.LogEvent("Application", "PurchaseManagerInitialized", string.Empty, 0);
        SceneLoader.LoadScene("MainMenu", "MainMenuLoadingScreen");
    }

    private void OnConnectionActionDone(ConnectionHandlerContext context)
    {
        if (context.Success)
        {
            // The hero list has changed, so the old index may point at another hero or past the
            // end; the selection is therefore cleared.
            selectedHeroIndex = -1;
            updateAll();
        }
        else
        {
            Debug.LogError("Failed to set active hero, server returned error: " + context.ErrorCode);
        }
    }

    #region Button handlers
    private void BuyHeroSlot()
    {
        // The avatar is hidden while a confirmation popup is open. It is shown again once the
        // player answers, except on the shop path, where it returns only when the shop closes.
        this.HeroAvatar.gameObject.SetActive(false);
        // Without enough crystals, the player is offered the crystal shop instead of the purchase.
        if (PlayerInfo.Instance.Crystals < StatsDB.HeroSlotCost)
        {
            ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlotNoMoney", string.Empty,
                PlayerInfo.Instance.AvailableHeroesSlotsCount);

            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
                Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"),
                Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"),
                (comfirmed) =>
                {
                    if (comfirmed) 
                    {
                        ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlotNoMoneyToShop", string.Empty,
                            PlayerInfo.Instance.AvailableHeroesSlotsCount);

                        PopupWindowManager.Instance.ShowShop(ItemsDB.ShopCategory.Crystals, true, () =>
                        {
                            this.HeroAvatar.gameObject.SetActive(true);
                        });
                    }
                    else
                    {
                        ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlotNoMoneyCancel", string.Empty,
                            PlayerInfo.Instance.AvailableHeroesSlotsCount);

                        this.HeroAvatar.gameObject.SetActive(true);
                    }
                })); 
        }
        else
        {
            ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlot", string.Empty,
                PlayerInfo.Instance.AvailableHeroesSlotsCount);
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
                Localization.LocalizedString("UI_CHAR_SELECT_BUY_HERO_SLOT_POPUP_HEADER"),
                string.Format(Localization.LocalizedString("UI_CHAR_SELECT_BUY_HERO_SLOT_POPUP_MESSAGE"), StatsDB.HeroSlotCost),
                (confirmed) =>
                {
                    this.HeroAvatar.gameObject.SetActive(true);

                    if (confirmed)
                    {
                        ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlotOk", string.Empty,
                            PlayerInfo.Instance.AvailableHeroesSlotsCount);

                        // The slot is bought through the server, and the result returns to
                        // OnConnectionActionDone.
                        ConnectionManager.Instance.BuyHeroSlot(new BuyHeroSlotContext(OnConnectionActionDone));
                    }
                    else
                    {
                        ConnectionManager.Instance.LogEvent("CharacterSelect", "CSBuySlotCancel", string.Empty,
                            PlayerInfo.Instance.AvailableHeroesSlotsCount);
                    }
                }));
        }
    }

    public void OnHeroSelected(MainMenuCharacterSelectHeroContainer sender)
    {
        // Linear search. If the sender is not found, containerIndex ends at Length and is rejected
        // below.
        int containerIndex = 0;
		for (int cnt = HeroContainers.Length; containerIndex < cnt; containerIndex++)
			if (HeroContainers[containerIndex] == sender)
				break;

        if (containerIndex < 0 || containerIndex >= HeroContainers.Length)
        {
            Debug.LogError("Wrong player index (" + containerIndex + ")!");
            return;
        }

        int entryIndex = containerIndex + firstVisibleHeroIndex;

        // An index past the last hero is a create slot while below the owned slot count, and a buy
        // slot from there on. A hero slot only changes the selection, and picking the already
        // selected hero does nothing.
        if (entryIndex >= 0 && entryIndex >= PlayerInfo.Instance.Heroes.Count)
        {
            if (entryIndex >= PlayerInfo.Instance.AvailableHeroesSlotsCount)
            {
                BuyHeroSlot();
            }
            else
            {
                showCreateCharacterPopup();
            }
        }
        else
        {
            if (this.selectedHeroIndex != entryIndex)
            {
                this.selectedHeroIndex = entryIndex;
                this.updateAll();
            }
        }
    }

    public void OnPlayButtonClick()
    {
        if (selectedHeroIndex >= 0 && selectedHeroIndex < PlayerInfo.Instance.Heroes.Count)
        {
            ConnectionManager.Instance.SetActiveHero(new SetActiveHeroContext(
                PlayerInfo.Instance.Heroes[selectedHeroIndex].HeroGuid, OnSetActiveHeroDone));
        }
        else
        {
            Debug.LogWarning("Hero is not selected!");
        }
    }

    public void OnDeleteCharacterButtonClick()
    {
        HeroAvatar.gameObject.SetActive(false);
        PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
            Localization.LocalizedString("UI_CHAR_SELECT_DELETE_CHARACTER_POPUP_CAPTION"),
            Localization.LocalizedString("UI_CHAR_SELECT_DELETE_CHARACTER_POPUP_MESSAGE"),
            (result) =>
            {
                HeroAvatar.gameObject.SetActive(true);
                if (result)
                {
                    // The index is checked at answer time, and an out-of-range selection sends no
                    // request.
                    if (this.selectedHeroIndex >= 0 && this.selectedHeroIndex < PlayerInfo.Instance.Heroes.Count)
                    {
                        ConnectionManager.Instance.RemoveHero(new RemoveHeroContext(
                            PlayerInfo.Instance.Heroes[this.selectedHeroIndex].HeroGuid, OnConnectionActionDone));
                    }
                }
            }));
    }

    public void OnSettingsButtonClick()
    {
        HeroAvatar.gameObject.SetActive(false);
        SettingsPopup.Show(CloseSettingsPopupHandler);
    }

    private void CloseSettingsPopupHandler()
    {
        HeroAvatar.gameObject.SetActive(true);
    }

    public void OnButtonScrollLeftClick()
    {
        if (firstVisibleHeroIndex > 0)
        {
            // Pages move by a whole window and clear the selection. Left is clamped at 0, so from
            // index 2 with 4 slots the window goes to 0.
            firstVisibleHeroIndex = Mathf.Max(0, firstVisibleHeroIndex - HeroContainers.Length);
            this.selectedHeroIndex = -1;
            this.updateAll();
        }
    }

    public void OnButtonScrollRightClick()
    {
        // Uses the same bound as canScrollRight: the window may advance only while its end stays
        // within one slot past the last hero.
        if (firstVisibleHeroIndex + HeroContainers.Length < PlayerInfo.Instance.Heroes.Count + 1)
        {
            firstVisibleHeroIndex += HeroContainers.Length;
            this.selectedHeroIndex = -1;
            this.updateAll();
        }
    }
    #endregion Button handlers

    private void onCreateHeroPopupClosed(bool success)
    {
        if (success)
        {
            // The new hero is taken to be the last one in the list.
            int newIndex = PlayerInfo.Instance.Heroes.Count - 1;

            // When that index is within the bound, the new hero is selected and played at once.
            // OnPlayButtonClick checks the index again before sending.
            if (newIndex <= firstVisibleHeroIndex + HeroContainers.Length)
            {
                this.selectedHeroIndex = newIndex;
                this.OnPlayButtonClick();
            }
        }

        // Reactivated in every case, since showCreateCharacterPopup deactivated the panel.
        // updateAll reopens the popup if there are still no heroes.
        this.gameObject.SetActive(true);
        updateAll();
    }

    public void OnCheatDeleteAll()
    {
    }

    private void OnCheatDeleteAllLoggedOut(ConnectionHandlerContext context)
    {
    }
}
