/*
 * Drives the pre-mission boost panel: the player toggles boosts and may pick a henchman, and the
 * panel shows the resulting combat points and the gold or crystal cost before sending the
 * purchase. OnEnable resets the selection and calls Initialize. Every later change rebuilds the
 * whole view through Initialize again: a toggle in onUpgradeBoots, SetHenchman, or a finished
 * video in FreeBoostCallback. Initialize passes every ScrollType through setupContainerWithBoost,
 * which reads the shared boosts set, adds prices into usedGold and usedCristalls, and attaches a
 * status per enabled boost so the boosted CP can be measured. onDoneButtonClick checks those
 * totals against the player's currency and then either sends BuyBoosts or hides the popup;
 * BuyCallback hands the selection on to the StartMissionPopup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Connection;

public class MissionDetailsBoosts : MonoBehaviour
{
    /// <summary>
    /// Pairs a scroll type with the icon object that FreeBoostCallback shows when that type is the
    /// granted free boost; every other icon in BoostIcons is hidden then.
    /// </summary>
    [Serializable]
    public struct BoostIconInfo
    {
        public HeroStats.ScrollType scroll;
        public GameObject Icon;
    }
    public BoostIconInfo[] BoostIcons;
    public MissionDetailsBoostContainer BoostPveHealth;
    public MissionDetailsBoostContainer BoostPveAttack;
    public MissionDetailsBoostContainer BoostPveDef;
    public MissionDetailsBoostContainer BoostPveCrit;
    public MissionDetailsBoostContainer BoostPvpAttack;
    public MissionDetailsBoostContainer BoostPvpDef;
    public MissionDetailsBoostContainer BoostPvpThorn;
    public MissionDetailsBoostContainer BoostPvpDoubleRating;
    public GameObject BuyBoostsButton;
    /// <summary>
    /// Built once when the class is first used, so each string is localized in whatever language is
    /// active at that moment. Only the four PvE types have an entry, and FreeBoostCallback indexes
    /// it with the hero's free boost type, so that type is expected to be one of these four.
    /// </summary>
    public static Dictionary<HeroStats.ScrollType, string> LOCALIZED_STRINGS_BOOST_DESCRIPTIONS
        = new Dictionary<HeroStats.ScrollType, string>()
    {
        { HeroStats.ScrollType.PveHealth, CymeVik.Localization.LocalizedString("UI_BOOST_PVE_HEALTH_DESCRIPTION") },
        { HeroStats.ScrollType.PveAttack, CymeVik.Localization.LocalizedString("UI_BOOST_PVE_ATTACK_DESCRIPTION") },
        { HeroStats.ScrollType.PveDefence, CymeVik.Localization.LocalizedString("UI_BOOST_PVE_DEFENCE_DESCRIPTION") },
        { HeroStats.ScrollType.PveCrit, CymeVik.Localization.LocalizedString("UI_BOOST_PVE_CRIT_DESCRIPTION") }
    };
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the panel that woke most recently and
    /// is null once that panel is destroyed.
    /// </summary>
    public static MissionDetailsBoosts Instance { get; private set; }
    protected void OnDestroy()
    {
        Instance = null;
    }
    protected void Awake()
    {
        Instance = this;
    }
    public StartMissionPopup popup;

    /// <summary>
    /// Boost types currently selected. It is recreated in OnEnable and toggled by onUpgradeBoots,
    /// and the free boost is added to it on each Initialize. The same set object is handed to
    /// BuyBoosts and to the start popup.
    /// </summary>
    private HashSet<HeroStats.ScrollType> boosts;
    /// <summary>
    /// Gold and crystal totals of the enabled paid boosts, zeroed and summed again on each
    /// Initialize; scroll-paid and free boosts add nothing to them.
    /// </summary>
    private int usedGold = 0;
    private int usedCristalls = 0;

    public UILabel TotalCostGold;
    public UILabel TotalCostCrystals;

    public UILabel RecommendedCp;
    public UILabel CurrentCP;
    public UILabel BoostersCP;

    public UILabel FreeBoostDesc;
    public GameObject FreeBoostPopup;

    public UIButton FreeBoostButton;

    public HenchPopup HenchmanPopup;
    public FriendProfile Henchman;
    public UIButton HenchmanButton;
    public HeroIconContainer HeroIcon;
    public GameObject EmptyHenchman;
    public UILabel HenchmanName;
    public UILabel HenchmanNameShadow;
    public UILabel HenchmanClass;
    public UILabel HenchmanCP;
    public UILabel HenchmanDescription;
    public UILabel HenchmanLockedLabel;
    public GameObject HenchmanButtonActiveIndicator;

    /// <summary>
    /// Stores the chosen henchman, closes the picker and redraws, so the henchman slot switches to
    /// its filled state.
    /// </summary>
    public void SetHenchman(FriendProfile h)
    {
        Henchman = h;
        HenchmanPopup.Hide();
        Initialize();
    }
    public void Initialize()
    {
        // Totals are rebuilt from zero because setupContainerWithBoost only ever adds to them.
        usedGold = usedCristalls = 0;
        var StatusesContainer = new CharacterStatusContainer();
        // Applying the still-empty container first gives the hero's CP with no boost, which is
        // read into oldCp.
        PlayerInfo.ActiveHero.ApplyStatuses(StatusesContainer);
        var oldCp = PlayerInfo.ActiveHero.CombatPoints;
        // Values that boostCointanier does not map get a null container and are skipped inside
        // setupContainerWithBoost.
        foreach (HeroStats.ScrollType boostType in Enum.GetValues(typeof(HeroStats.ScrollType)))
        {
            setupContainerWithBoost(boostType, ref StatusesContainer);
        }
        // Once the enabled boosts are attached, the statuses are updated and applied again so
        // CombatPoints includes them. Example: oldCp 1000 and boosts raising it to 1150 give
        // bufDifference 150 and the label +150; with no boost the difference is 0 and the label is
        // empty.
        StatusesContainer.UpdateStatuses();
        PlayerInfo.ActiveHero.ApplyStatuses(StatusesContainer);
        var newCp = PlayerInfo.ActiveHero.CombatPoints;
        var bufDifference = newCp - oldCp;
        // The current CP turns red when even the boosted CP is below the mission's recommended CP,
        // while the number displayed is the unboosted one.
        CurrentCP.text = GameLoader.CurrentMissionInfo.RecommendedCp > newCp
            ? string.Format("[c][FF0000]{0}[-]", oldCp)
            : oldCp.ToString();
        BoostersCP.text = bufDifference > 0 ? string.Format("+{0}", bufDifference) : string.Empty;
        RecommendedCp.text = GameLoader.CurrentMissionInfo.RecommendedCp.ToString();
        TotalCostGold.text = usedGold.ToString();
        TotalCostCrystals.text = usedCristalls.ToString();
        // The container's statuses are cleared after the CP values have been read.
        StatusesContainer.ClearAllStatuses();

        // With a henchman chosen, the slot shows its icon, name, class and CP and hides the
        // empty-slot, description and locked texts.
        if(Henchman != null)
        {
            EmptyHenchman.SetActive(false);
            HeroIcon.IconRoot.gameObject.SetActive(true);
            HeroIcon.ShowIcon(Henchman.stats.HeroId, Henchman.stats.IconId);

            HenchmanLockedLabel.gameObject.SetActive(false);
            HenchmanDescription.gameObject.SetActive(false);
            HenchmanName.gameObject.SetActive(true);
            HenchmanNameShadow.gameObject.SetActive(true);
            HenchmanCP.gameObject.SetActive(true);
            HenchmanClass.gameObject.SetActive(true);

            HenchmanName.text = Henchman.stats.HeroName;
            HenchmanNameShadow.text = Henchman.stats.HeroName;
            HenchmanCP.text = string.Format(CymeVik.Localization.LocalizedString("UI_FRIENDS_CP_INFO"), Henchman.stats.CombatPoints);
            HenchmanClass.text = CymeVik.Localization.GetHeroClassName(Henchman.stats.HeroId);
            HenchmanButtonActiveIndicator.SetActive(false);
        }
        else
        {
            // With no henchman, the slot shows the invite description when henchmen can be used,
            // with the indicator lit when HenchmenAvailable is true, or otherwise a locked text
            // naming the required level.
            if (PlayerInfo.ActiveHero.CanUseHenchmen())
            {
                HenchmanLockedLabel.gameObject.SetActive(false);
                HenchmanDescription.gameObject.SetActive(true);
                HenchmanButtonActiveIndicator.SetActive(PlayerInfo.ActiveHero.HenchmenAvailable());
            }
            else
            {
                // The displayed level is one above StatsDB.UnlockHenchmanMinLevel; a stored 4
                // reads LEVEL5.
                HenchmanLockedLabel.text = string.Format("NEED HERO\n[c][ff0000]LEVEL{0}[/c]", StatsDB.UnlockHenchmanMinLevel + 1);
                HenchmanLockedLabel.gameObject.SetActive(true);
                HenchmanDescription.gameObject.SetActive(false);
                HenchmanButtonActiveIndicator.SetActive(false);
            }

            EmptyHenchman.SetActive(true);
            HeroIcon.IconRoot.gameObject.SetActive(false);
            HenchmanName.gameObject.SetActive(false);
            HenchmanNameShadow.gameObject.SetActive(false);
            HenchmanCP.gameObject.SetActive(false);
            HenchmanClass.gameObject.SetActive(false);
        }
    }
    protected void OnEnable()
    {
        // Each time the panel is enabled, the selection, the henchman and the free boost popup are
        // reset before the first Initialize.
        boosts = new HashSet<HeroStats.ScrollType>();
        FreeBoostPopup.SetActive(false);

        Henchman = null;
        HenchmanPopup.Hide();

        // The video button is usable only while the hero has no free boost assigned.
        FreeBoostButton.isEnabled = PlayerInfo.ActiveHero.FreeBoost == HeroStats.ScrollTypeNone;
        Initialize();
    }

    /// <summary>
    /// Maps a boost type to its UI container; any type without a case gets null.
    /// </summary>
    MissionDetailsBoostContainer boostCointanier(HeroStats.ScrollType boostType)
    {
        switch (boostType)
        {
            case HeroStats.ScrollType.PveHealth: return BoostPveHealth;
            case HeroStats.ScrollType.PveAttack: return BoostPveAttack;
            case HeroStats.ScrollType.PveDefence: return BoostPveDef;
            case HeroStats.ScrollType.PveCrit: return BoostPveCrit;
            case HeroStats.ScrollType.PvpAttack: return BoostPvpAttack;
            case HeroStats.ScrollType.PvpDefence: return BoostPvpDef;
            case HeroStats.ScrollType.PvpThorns: return BoostPvpThorn;
            case HeroStats.ScrollType.PvpDoubleRating: return BoostPvpDoubleRating;
        }
        return null;
    }
    void setupContainerWithBoost(HeroStats.ScrollType boostType, ref CharacterStatusContainer StatusesContainer)
    {
        var container = boostCointanier(boostType);
        if (container != null)
        {
            // A free boost is put back into the selection on every pass. Toggling it off in
            // onUpgradeBoots is therefore undone by the Initialize that follows, and it never adds
            // to the cost totals.
            bool isFree = PlayerInfo.ActiveHero.FreeBoost == boostType;
            var boostInfo = ItemsDB.GetBoostInfo(boostType);
            bool enabled;
            int count;
            MissionDetailsBoostContainer.UpgradeResource resorce;
            if (isFree)
            {
                boosts.Add(boostType);
                enabled = true;
                resorce = MissionDetailsBoostContainer.UpgradeResource.Free;
                count = 0;
            }
            else
            {
                // A paid boost is paid with scrolls first, then gold when it has a gold price, and
                // crystals otherwise.
                enabled = boosts.Contains(boostType);
                int scrolls = PlayerInfo.ActiveHero.ScrollsCount(boostType);
                if (scrolls > 0 )
                {
                    resorce = MissionDetailsBoostContainer.UpgradeResource.Scroll;
                    // The count shows the scrolls left after this run: with 3 scrolls an enabled
                    // boost shows 2 and a disabled one shows 3.
                    count = enabled ? scrolls - 1 : scrolls;
                }
                else if(boostInfo.GoldCost > 0)
                {
                    resorce = MissionDetailsBoostContainer.UpgradeResource.Gold;
                    count = boostInfo.GoldCost;
                    if (enabled)
                    {
                        usedGold += boostInfo.GoldCost;
                    }
                }
                else
                {
                    resorce = MissionDetailsBoostContainer.UpgradeResource.Cristalls;
                    count = boostInfo.CrystalsCost;
                    if (enabled)
                    {
                        usedCristalls += boostInfo.CrystalsCost;
                    }
                }
            }
            container.Setup(enabled, resorce, count, boostInfo.Value);
            // The handler is assigned on every pass, replacing the previous value rather than
            // adding to it.
            container.OnUpgradeAction = onUpgradeBoots;
            if (enabled)
            {
                // Each enabled boost attaches a status to the shared container so that Initialize
                // can measure the boosted CP.
                PlayersBoostStatus status = PlayersBoostStatus.Create(null, boostType);
                StatusesContainer.AttachStatus(status);
            }
        }
    }
    /// <summary>
    /// Flips the boost's membership in the selection, then redraws so the costs and CP are summed
    /// again.
    /// </summary>
    private void onUpgradeBoots(HeroStats.ScrollType boostType)
    {
        if (boosts.Contains(boostType))
        {
            boosts.Remove(boostType);
        }
        else
        {
            boosts.Add(boostType);
        }
        Initialize();
    }
    public void onDoneButtonClick()
    {
        // With nothing selected and no henchman, Done only hides the popup and makes no server
        // call. Because the free boost is kept in boosts, a granted free boost alone is enough to
        // take the purchase path.
        if(boosts.Count > 0 || Henchman != null)
        {
            string message = null;
            ItemsDB.ShopCategory category = ItemsDB.ShopCategory.None;
		    // Gold is checked before crystals, so when both fall short only the gold message and
		    // the gold shop category are offered.
		    if (usedGold > PlayerInfo.Instance.Gold)
		    {
                category = ItemsDB.ShopCategory.Gold;
                message = CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE");
            }
            else if (usedCristalls > PlayerInfo.Instance.Crystals)
            {
                category = ItemsDB.ShopCategory.Crystals;
                message = CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE");
            }
		    if (message != null)
		    {
                PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"),
                                                                                          message,
                                                                                          (result) =>
		        {
		            // Confirming opens the shop on the missing currency and declining just closes
		            // the message; in both cases no purchase is sent.
		            if (result)
		            {
		                PopupWindowManager.Instance.ShowShop(category);
		            }
		        }));
		        return;
		    }
            // The purchase continues in BuyCallback once the server answers.
            ConnectionManager.Instance.BuyBoosts(new BuyBoostsContext(boosts, Henchman, BuyCallback));
        }
        else
        {
            popup.Hide();
        }
    }
    /// <summary>
    /// Handles the rewarded video started by OnGetFreeBoostButton. Each outcome is logged, and the
    /// HideLoader call at the end closes the loader that method opened, whatever the result.
    /// </summary>
    public void FreeBoostCallback(Advertisements.Result result)
    {
        if(result == Advertisements.Result.Finished)
        {
            ConnectionManager.Instance.LogEvent("Mission", "BuyBustersGotFreeBuster", GameLoader.CurrentMissionData.MissionId, (int)PlayerInfo.ActiveHero.FreeBoost);
            HeroStats.ScrollType boostType = PlayerInfo.ActiveHero.FreeBoost;
            var boostInfo = ItemsDB.GetBoostInfo(boostType);
            // Redraws so that whatever free boost the hero now has shows as selected and free,
            // then disables the video button.
            Initialize();
            FreeBoostButton.isEnabled = false;
            FreeBoostPopup.SetActive(true);

            for(int i = 0; i < BoostIcons.Length; ++i)
            {
                var boostIcon = BoostIcons[i];
                boostIcon.Icon.SetActive(boostIcon.scroll == boostType);
            }
            // The percentage is the distance of the boost value from 1, so a value of 1.25 shows
            // 25 and 0.8 shows 20; multipliers above and below one read the same way.
            FreeBoostDesc.text = string.Format(LOCALIZED_STRINGS_BOOST_DESCRIPTIONS[boostType], Mathf.Abs(1f - boostInfo.Value) * 100f);
        }
        else if(result == Advertisements.Result.Failed)
        {
            ConnectionManager.Instance.LogEvent("Mission", "BuyBustersNoConnection", GameLoader.CurrentMissionData.MissionId, 0);
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                                                                                        CymeVik.Localization.LocalizedString("UI_CONNECTION_GET_VIDEO_ADS_ERROR_MESSAGE"), null));
        }
        else if(result == Advertisements.Result.Unavailable)
        {
            ConnectionManager.Instance.LogEvent("Mission", "BuyBustersNoVideo", GameLoader.CurrentMissionData.MissionId, 0);
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                                                                                        CymeVik.Localization.LocalizedString("UI_CONNECTION_NO_VIDEO_ADS_AVAILABLE_MESSAGE"), null));
        }
        ConnectionManager.Instance.HideLoader();
    }
    /// <summary>
    /// Only on success does the panel close and pass its boost set and henchman to the start popup
    /// before Prepare runs; on failure the panel stays as it is.
    /// </summary>
    public void BuyCallback(ConnectionHandlerContext context)
    {
        if(context.Success)
        {
            ConnectionManager.Instance.LogEvent("Mission", "BuyBustersDone", GameLoader.CurrentMissionData.MissionId, boosts.Count);
            gameObject.SetActive(false);
            popup.Boosts = boosts;
            popup.Henchman = Henchman;
            popup.Prepare();
        }
    }
    /// <summary>
    /// Logs the request, shows the loader and starts a boost-reward video; its result arrives in
    /// FreeBoostCallback.
    /// </summary>
    public void OnGetFreeBoostButton()
    {
        ConnectionManager.Instance.LogEvent("Mission", "BuyBustersGetFree", GameLoader.CurrentMissionData.MissionId, 0);
        ConnectionManager.Instance.ShowLoader();
        Advertisements.ShowVideo(FreeBoostCallback, Advertisements.RewardType.Boost);
    }
    public void OnFreeBoostPopupOkButtonPressed(ConnectionHandlerContext context)
    {
        FreeBoostPopup.SetActive(false);
    }
    public void ShowHenchPopup()
    {
        HenchmanPopup.Show();
    }
}
