/*
 * Shows one dungeon of the active hero as a popup: its map of rooms and tunnels, the selected
 * branch's difficulty and combat-point figures, and whichever of the reset, upgrading, fully
 * cleared or normal panels fits the dungeon's state. ShowDungeon stores the dungeon id, and every
 * other member looks the dungeon up again through the Dungeon property, so ShowDungeon must run
 * first. The map is rebuilt only by DisplayMap, on show and after each server reply, while
 * UpdateDungeonInfo runs every frame to refresh labels and timers. Button handlers check the
 * player's gold or crystals locally, offer the shop when the player is short, and otherwise send a
 * request whose callback redraws the map.
 */
using UnityEngine;
using System;

public class DungeonMapPopup : MonoBehaviour
{
    /// <summary>
    /// Templates filled by String.Format: {0} and {1} are supplied by each caller, and \n splits
    /// button text over two lines.
    /// </summary>
    private const string LOCALIZABLE_STRING_DUNGEON_NAME = "Dungeon: {0} (lvl {1})";
    private const string LOCALIZABLE_STRING_DUNGEON_TIME_TO_COLLAPSE_LABEL = "Collapse in\n{0}";
    private const string LOCALIZABLE_STRING_DUNGEON_UPGRADING_TIME_LABEL = "Time to upgrade: {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_UPGRADING_FINISH_NOW_BUTTON_TEXT = "Finish now\nfor {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_FORCE_RESET_NOW_BUTTON_TEXT = "Reset now\nfor {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_YOUR_CP_TEXT = "Your CP: {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_RECOMENDED_CP_TEXT = "Recomended: {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_FIGHT_BUTTON_TEXT = "Enter\nFor {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_UPGRADE_BUTTON_TEXT = "Upgrade\nfor {0}";
    private const string LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_TIME_TO_COLLAPSE_LABEL = "Wait {0} until dungeon will be collapsed.";
    private const string LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_MAX_LEVEL_LABEL = "The maximum level is reached for this dungeon!";
    private const string LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_COMPLETE_MISSION_LABEL = "You must complete mission '{0}' to be able to upgrade this dungeon!";
    private const string LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_LABEL = "You can't upgrade this dungeon!";

    public UILabel DungeonNameLabel;

    public GameObject DungeonMapContainer;

    public UIButton FightButton;
    public UILabel FightButtonLabel;
    public UILabel TimeToCollapseDungeonLabel;
    public UILabel ForceResetNowButtonLabel;
    public UIButton UpgradeDungeonButton;
    public UILabel UpgradeDungeonButtonLabel;
    public UIScrollView MapScrollView;
    public Transform MapContainer;
    /// <summary>
    /// Distance in map-container units between neighbouring grid cells; with the default 100, a
    /// room at cell (2, -1) is placed at (200, -100).
    /// </summary>
    public float RoomsOffset = 100;
    /// <summary>
    /// Indicator i is shown when the selected branch's first-room difficulty is at least i, so
    /// difficulty 2 lights indicators 0, 1 and 2.
    /// </summary>
    public GameObject[] BranchDifficultyIndicators;
    public UILabel BranchRecomendedCPLabel;
    public UILabel BranchYourCPLabel;
    public GameObject FullyClearedPopup;
    public GameObject FullyClearedUpgradeButton;
    public UILabel FullyClearedUpgradeButtonLabel;
    public UILabel FullyClearedCantUpgradeLabel;
    public UILabel FullyClearedWaitForCollapseLabel;
    public UILabel FullyClearedForceResetButtonLabel;

    public GameObject ResetDungeonPopup;
    public UIButton ResetDungeonButton;

    public GameObject UpgradingDungeonPopup;
    public UILabel UprgadingTimeLabel;
    public UILabel UprgadingFinishNowButtonLabel;
    public UIProgressBar UprgadingProgressBar;

    public GameObject RoomPrefab;
    public GameObject TunnelUpPrefab;
    public GameObject TunnelRightPrefab;
    public GameObject TunnelDownPrefab;
    public GameObject TunnelLeftPrefab;

    /// <summary>
    /// Key into the active hero's dungeons; set by ShowDungeon and read through the Dungeon
    /// property.
    /// </summary>
    private string DungeonId;
    /// <summary>
    /// Branch picked on the map, or -1 when none is; OnFightButtonClick does nothing while it is
    /// -1.
    /// </summary>
    private int SelectedBranchId = -1;

    /// <summary>
    /// The id must be stored before either refresh, since both read the dungeon through it; once
    /// the object is active, Update keeps the panels current.
    /// </summary>
    public void ShowDungeon(string dungeonId)
    {
        gameObject.SetActive(true);
        DungeonId = dungeonId;

        UpdateDungeonInfo();
        DisplayMap();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reports the object's own active flag, so it stays true even when a parent is inactive.
    /// </summary>
    public bool IsShown()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Looked up anew on each access rather than cached, so the popup always reads the current
    /// entry for DungeonId.
    /// </summary>
    private DungeonInstance Dungeon
    {
        get 
        { 
            return PlayerInfo.ActiveHero.CampaignInfo.Dungeons[DungeonId];
        }
    }

    private void ClearMap()
    {
        // Removes every child of the map container, rooms and tunnels alike; Unity defers Destroy
        // to the end of the frame, so the old objects still exist while the new ones are added.
        foreach (Transform room in MapContainer)
            if (room && room.gameObject)
                Destroy(room.gameObject);
    }

    private DungeonMapRoom AddRoom(DungeonInstance.Room roomInfo)
    {
        // The prefab's local scale is saved before reparenting and restored afterwards, because
        // setting transform.parent keeps the world scale and would change the local one.
        GameObject room = (GameObject)Instantiate(RoomPrefab);

        Vector3 v = room.transform.localScale;

        room.transform.parent = MapContainer;
        room.transform.localScale = v;
        // Grid cells map straight to local positions: with an offset of 100, cell (1, 2) lands at
        // (100, 200).
        room.transform.localPosition = new Vector3(roomInfo.Coords.X * RoomsOffset, roomInfo.Coords.Y * RoomsOffset, 0);
        // Hooking the room's drag handler to the map scroll view lets the player pan the map by
        // dragging on a room.
        room.GetComponent<UIDragScrollView>().scrollView = MapScrollView;

        DungeonMapRoom result = room.GetComponent<DungeonMapRoom>();
        // The room reports clicks through OnRoomClick, passing its branch index.
        result.Init(roomInfo, OnRoomClick);

        return result;
    }

    private GameObject AddTunnel(DungeonInstance.CellCoord coords, DungeonInstance.Direction dir)
    {
        GameObject tunnelPrefab = dir == DungeonInstance.Direction.Up ? TunnelUpPrefab : dir == DungeonInstance.Direction.Right ? TunnelRightPrefab : dir == DungeonInstance.Direction.Down ? TunnelDownPrefab : dir == DungeonInstance.Direction.Left ? TunnelLeftPrefab : null;
        // A tunnel sits halfway between its room and the neighbour: going Right from cell (2, 3)
        // gives an offset of (0.5, 0) and, with RoomsOffset 100, a local position of (250, 300).
        Vector2 offset = new Vector2(dir == DungeonInstance.Direction.Left ? -0.5f : dir == DungeonInstance.Direction.Right ? 0.5f : 0, dir == DungeonInstance.Direction.Down ? -0.5f : dir == DungeonInstance.Direction.Up ? 0.5f : 0);

        GameObject tunnel = (GameObject)Instantiate(tunnelPrefab);

        Vector3 v = tunnel.transform.localScale;

        tunnel.transform.parent = MapContainer;
        tunnel.transform.localScale = v;
        tunnel.transform.localPosition = new Vector3((coords.X + offset.x) * RoomsOffset, (coords.Y + offset.y) * RoomsOffset, 0);
        return tunnel;
    }

    private void DisplayMap()
    {
        var dungeon = Dungeon;

        MapScrollView.ResetPosition();
        ClearMap();
        // Clears the old selection because the map is being rebuilt; the fight button stays
        // disabled until a room is clicked again.
        SelectBranch(-1);
        MapScrollView.ResetPosition();

        // A dungeon without rooms leaves the map empty.
        if (dungeon.Rooms != null)
        {
            foreach (var room in dungeon.Rooms)
            {
                // A room is drawn if it is the last room, has no parent checkpoint, or its
                // checkpoint is cleared; rooms behind an uncleared checkpoint stay hidden, along
                // with their outgoing tunnels.
                bool canBeDisplayed = room.IsLastRoom || room.ParentCheckpoint == null || room.ParentCheckpoint.IsCleared;
                if (canBeDisplayed)
                {
                    AddRoom(room);

                    // One tunnel for each direction key in NextRooms, placed on that side of this
                    // room.
                    foreach (var nextRoomsDir in room.NextRooms.Keys)
                        AddTunnel(room.Coords, nextRoomsDir);
                }
            }

            MapScrollView.ResetPosition();
        }
    }

    private void HidePopup()
    {
        Hide();

        // Besides hiding the popup, tells the tier map panel that it closed.
        NavigationPanel.Instance.PanelTierMap.OnMissionPopupClosed();
    }

    /// <summary>
    /// Fills the branch panel for branchIdx, or resets it to placeholders and a disabled fight
    /// button when branchIdx is negative.
    /// </summary>
    public void SelectBranch(int branchIdx)
    {
        var dungeon = Dungeon;

        SelectedBranchId = branchIdx;
        // The player's own CP is refreshed on every call, whether or not a branch is selected.
        BranchYourCPLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_YOUR_CP_TEXT, PlayerInfo.ActiveHero.CombatPoints);

        if (branchIdx >= 0)
        {
            // All of the branch's figures come from its first room.
            DungeonInstance.Room firstRoom = dungeon.GetBranchFirstRoom(branchIdx);
            for (int i = 0, l = BranchDifficultyIndicators.Length; i < l; i++)
                BranchDifficultyIndicators[i].SetActive(firstRoom.RoomInfo.Difficulty >= i);

            // Recommended CP is the current level's base plus the first room's addition; for
            // example, a base of 500 and an addition of 120 show 620.
            BranchRecomendedCPLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_RECOMENDED_CP_TEXT, (dungeon.DungeonInfo.Levels[dungeon.Level].RecomendedCPBase + firstRoom.RoomInfo.RecomendedCPAdd).ToString());
            // The branch holding the last room costs StartFinalBranchCost to enter; every other
            // branch costs StartBranchCost.
            bool isLastBranch = branchIdx == dungeon.LastRoom.BranchIdx;
            // Fight is enabled only for an uncleared first room whose parent checkpoint is absent
            // or cleared.
            FightButton.isEnabled = !firstRoom.IsCleared && (firstRoom.ParentCheckpoint == null || firstRoom.ParentCheckpoint.IsCleared);
            FightButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_FIGHT_BUTTON_TEXT, isLastBranch ? dungeon.DungeonInfo.Levels[dungeon.Level].StartFinalBranchCost : dungeon.DungeonInfo.Levels[dungeon.Level].StartBranchCost);
        }
        else
        {
            BranchRecomendedCPLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_RECOMENDED_CP_TEXT, "???");

            for (int i = 0, l = BranchDifficultyIndicators.Length; i < l; i++)
                BranchDifficultyIndicators[i].SetActive(false);

            FightButton.isEnabled = false;
            FightButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_FIGHT_BUTTON_TEXT, "???");
        }
    }

    /// <summary>
    /// Runs every frame while the popup is active, so the countdowns and state panels follow
    /// DateTime.Now and the dungeon's state.
    /// </summary>
    protected void Update()
    {
        UpdateDungeonInfo();
    }

    private void UpdateDungeonInfo()
    {

        var dungeon = Dungeon;

        // The title passes the dungeon id to the mission-name localization lookup and shows Level
        // as stored.
        DungeonNameLabel.text = string.Format(LOCALIZABLE_STRING_DUNGEON_NAME, CymeVik.Localization.LocalizedMissionName(dungeon.DungeonInfo.DungeonId), dungeon.Level);

        // The reset panel wins when the dungeon has collapsed, or its collapse time has passed
        // while it is Generated, or its upgrade finish time has passed while it is Upgrading, so
        // expiry is detected from the local clock even while CurrentState still reads Generated or
        // Upgrading.
        if (dungeon.CurrentState == DungeonInstance.DungeonState.Collapsed || (dungeon.CurrentState == DungeonInstance.DungeonState.Generated && dungeon.DungeonCollapseTime <= DateTime.Now) || (dungeon.CurrentState == DungeonInstance.DungeonState.Upgrading && dungeon.DungeonUpgradeFinishTime <= DateTime.Now))
        {
            ResetDungeonPopup.SetActive(true);
            UpgradingDungeonPopup.SetActive(false);
            DungeonMapContainer.SetActive(false);
            FullyClearedPopup.SetActive(false);
        }
        else if (dungeon.CurrentState == DungeonInstance.DungeonState.Generated)
        {
            ResetDungeonPopup.SetActive(false);
            UpgradingDungeonPopup.SetActive(false);
            DungeonMapContainer.SetActive(true);

            var canUpgrade = dungeon.CanUpgradeDungeon();
            // The cost shows 0 when no upgrade is possible; the upgrade button is hidden in that
            // case.
            var upgrateCost = canUpgrade ? dungeon.DungeonInfo.Levels[dungeon.Level].UpgradeCost : 0;
            // Remaining seconds are rounded up, so 59.2 s shows as 60.
            var timeToCollapse = Utility.TimeToString(Mathf.CeilToInt((float)(dungeon.DungeonCollapseTime - DateTime.Now).TotalSeconds), false);
            var forceResetCost = dungeon.DungeonInfo.Levels[dungeon.Level].EarlyResetCost;

            UpgradeDungeonButton.gameObject.SetActive(canUpgrade);
            UpgradeDungeonButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_UPGRADE_BUTTON_TEXT, upgrateCost.ToString());
            TimeToCollapseDungeonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_TIME_TO_COLLAPSE_LABEL, timeToCollapse);
            ForceResetNowButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_FORCE_RESET_NOW_BUTTON_TEXT, forceResetCost);

            // Once every branch is cleared, the fully cleared panel appears and repeats the
            // upgrade, countdown and reset figures.
            if (dungeon.ClearedBrunchesCount == dungeon.Branches.Count)
            {
                FullyClearedPopup.SetActive(true);

                if (canUpgrade)
                {
                    FullyClearedUpgradeButton.SetActive(true);
                    FullyClearedCantUpgradeLabel.gameObject.SetActive(false);
                    FullyClearedUpgradeButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_UPGRADE_BUTTON_TEXT, upgrateCost.ToString());
                }
                else
                {
                    FullyClearedUpgradeButton.SetActive(false);
                    FullyClearedCantUpgradeLabel.gameObject.SetActive(true);
                    // The reason is chosen in order: at the last entry of Levels, the max-level
                    // message; otherwise, if the next level names a required mission, a message
                    // naming that mission; otherwise a generic message. With three levels and
                    // Level 2, the max-level text shows.
                    FullyClearedCantUpgradeLabel.text = dungeon.Level == dungeon.DungeonInfo.Levels.Count - 1 ? LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_MAX_LEVEL_LABEL : !String.IsNullOrEmpty(dungeon.DungeonInfo.Levels[dungeon.Level + 1].RequiredMissionId) ? String.Format(LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_COMPLETE_MISSION_LABEL, CymeVik.Localization.LocalizedMissionName(dungeon.DungeonInfo.Levels[dungeon.Level + 1].RequiredMissionId)) : LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_CANT_UPGRADE_LABEL;
                }

                FullyClearedWaitForCollapseLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_FULLY_CLEARED_TIME_TO_COLLAPSE_LABEL, timeToCollapse);
                FullyClearedForceResetButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_FORCE_RESET_NOW_BUTTON_TEXT, forceResetCost);
            }
            else
            {
                FullyClearedPopup.SetActive(false);
            }
        }
        else
        {
            // The remaining states land here, including Upgrading with time still left.
            ResetDungeonPopup.SetActive(false);
            UpgradingDungeonPopup.SetActive(true);
            DungeonMapContainer.SetActive(false);
            FullyClearedPopup.SetActive(false);


            // Progress is the elapsed share of the upgrade: with an UpgradeTime of 3600 s and 900
            // s left, it is 1 − 900/3600 = 0.75, and the clamp keeps it between 0 and 1.
            int curDuration = Mathf.CeilToInt((float)(dungeon.DungeonUpgradeFinishTime - DateTime.Now).TotalSeconds);
            // The full duration is read from the Levels entry one below the current Level.
            int fullDuration = dungeon.DungeonInfo.Levels[dungeon.Level - 1].UpgradeTime;
            float progress = 1f - Mathf.Clamp01((float)curDuration / (float)fullDuration);

            UprgadingTimeLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_UPGRADING_TIME_LABEL, Utility.TimeToString(curDuration, false));
            UprgadingProgressBar.value = progress;
            // The finish-now price comes from FinishUpgradingCost and is recomputed every frame.
            UprgadingFinishNowButtonLabel.text = String.Format(LOCALIZABLE_STRING_DUNGEON_UPGRADING_FINISH_NOW_BUTTON_TEXT, dungeon.FinishUpgradingCost());
        }
    }

    /// <summary>
    /// Only an instant reset costs crystals, so only it is checked against the balance first; when
    /// the player is short, the shop prompt appears and nothing is sent.
    /// </summary>
    private void DoResetDungeon(bool instantReset)
    {
        if (instantReset)
        {
            var forceResetCost = Dungeon.DungeonInfo.Levels[Dungeon.Level].EarlyResetCost;
            if (PlayerInfo.Instance.Crystals < forceResetCost)
            {
                ShowNotEnoughCurrencyPopup(true);
                return;
            }
        }

        // OnServerOperationDone redraws the map once the server answers.
        Connection.ConnectionManager.Instance.ResetDungeon(new Connection.ResetDungeonContext(OnServerOperationDone, DungeonId, instantReset));
    }

    /// <summary>
    /// A failure is only logged; the map is redrawn either way, so it shows whatever the local
    /// dungeon data now holds.
    /// </summary>
    private void OnServerOperationDone(Connection.ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            Debug.LogError("Dungeon operation failed, server returned error: " + context.ErrorCode.ToString());
        }

        DisplayMap();
    }

    private void ShowNotEnoughCurrencyPopup(bool crystals)
    {
        // Yes closes this popup and opens the shop at crystals or gold to match the shortfall; No
        // does nothing.
        PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), crystals ? CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE") : CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE"), (bool result) =>
        {
            if (result)
            {
                // button Yes
                HidePopup();
                PopupWindowManager.Instance.ShowShop(crystals ? ItemsDB.ShopCategory.Crystals : ItemsDB.ShopCategory.Gold, false, null);
            }
        }));
    }

    // OnClick events
    public void OnBackButtonClick()
    {
        HidePopup();
    }

    /// <summary>
    /// The index is the branch index of the clicked room, passed on by DungeonMapRoom.
    /// </summary>
    private void OnRoomClick(int idx)
    {
        SelectBranch(idx);
    }

    public void OnFightButtonClick()
    {
        // The branch is started through the game loader; no cost check is made here.
        if (SelectedBranchId != -1)
            GameLoader.StartDungeonBranch(DungeonId, SelectedBranchId);
    }

    public void OnResetDungeonButtonClick()
    {
        DoResetDungeon(false);
    }

    public void OnForceResetNowDungeonButtonClick()
    {
        DoResetDungeon(true);
    }

    public void OnUpgradeDungeonButtonClick()
    {
        // An upgrade is paid in gold, at the current level's UpgradeCost.
        var needGold = Dungeon.DungeonInfo.Levels[Dungeon.Level].UpgradeCost;
        if (PlayerInfo.Instance.Gold < needGold)
        {
            ShowNotEnoughCurrencyPopup(false);
            return;
        }

        Connection.ConnectionManager.Instance.UpgradeDungeon(new Connection.DungeonOperationContext(OnServerOperationDone, DungeonId));
    }

    public void OnUpgradingFinishNowButtonClick()
    {
        var dungeon = Dungeon;

        // Acts only while GetCurrentState reports Upgrading; the crystal price is the same
        // FinishUpgradingCost figure the button label shows.
        if (dungeon.GetCurrentState() == DungeonInstance.DungeonState.Upgrading)
        {
            var finishNowCost = dungeon.FinishUpgradingCost();
            if (PlayerInfo.Instance.Crystals < finishNowCost)
            {
                ShowNotEnoughCurrencyPopup(true);
                return;
            }

            Connection.ConnectionManager.Instance.FinishUpgradingDungeon(new Connection.DungeonOperationContext(OnServerOperationDone, DungeonId));
        }
    }
}
