/*
 * Runs the main-menu tier map screen. Start positions the map camera from the static result of the
 * last mission and checks for a level-up. It then starts a chain that shows the mission's story
 * dialog, daily rewards and a shop discount in turn. After a win on the newest unlocked mission it
 * then opens the world map; after a loss it shows the death advice popup. Show starts the tutorial
 * check and the rate-us popup. The coroutines never call each other; instead they poll the
 * camera's IsMove, LevelUpPopup.Shown, isDialogShow and the tutorial manager's IsWork every frame,
 * so each popup waits until the earlier ones are gone.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using MainMenu.Maps.Buttons;
using Miscellaneous.Scripts.Input;
using StoryTailing;
using Tutorial;
using UnityEngine;

/// <summary>
/// Обработчик стартового экрана с кароткой с прогрессом в прохождении игры
/// </summary>
public class TierMapPanel : MainMenuPanelBase
{
    public MissionDetailsPopup MissionDetailsPopup;
    public DungeonMapPopup DungeonMapPopup;
    public SurvivalPopup SurvivalPopup;
    public GameObject StartMapCameraObject;
    public string LastTier1Mission = "story0_17";
    public string LastTier2Mission = "story1_39";
    public const string WelcomeDialogMissionId = "welcom_mission";
   
    /// <summary>
    /// These are static so the result outlives this panel. The code compares the status with win
    /// and lose, and DialogShow clears the id once it reads a story for it.
    /// </summary>
    public static string LastMissionId { get; set; }
    public static string LastMissionStatus { get; set; }

    public bool IsDetailsWindowShow
    {
        get { return MissionDetailsPopup.Shown || DungeonMapPopup.IsShown() || SurvivalPopup.Shown; }
    }

    private bool isDialogShow;
    private IEnumerator checkTutorials;

    protected void Awake()
    {
        DungeonMapPopup.Hide();           
    }

    protected void Start()
    {
        CameraEndMissionBehaviour();
        ShowLevelUpPopup();
        StartCoroutine(DialogShow());

        // DialogShow has only reached its first yield here, so LastMissionId is still set. The
        // world map opens only when the newest unlocked mission is the one just won.
        if (LastMissionStatus == "win")
        {
            var unlockedMission = MainMenuMapLoader.Instance.CurrentTier.getLastUnlockedMission();
            if (unlockedMission.MissionId == LastMissionId)
                StartCoroutine(WorldMapShow());
        }
        else if (LastMissionStatus == "lose")
        {
            NavigationPanel.Instance.DeathAdvicePopup.Show();
        }
    }
    public void OnMissionPopupClosed()
    {
        var cam = MainMenuMapLoader.Instance.MapCamera;
        cam.Show(cam.GetTargetPosition());
    }

    /// Public methods

    #region Public methods

    public override void Hide()
    {
        InputManager.Instance.DisableInput = true;
        if (MissionDetailsPopup.Shown)
        {
            MissionDetailsPopup.Hide();
        }
        DungeonMapPopup.Hide();
        base.Hide();
    }

    public override void Show()
    {
        ConnectionManager.Instance.LogScreen("TierMap");
        InputManager.Instance.DisableInput = false;
        base.Show();
        // Any earlier tutorial check is stopped, so only one runs at a time.
        if(checkTutorials != null) StopCoroutine(checkTutorials);
        checkTutorials = CheckTutorials();
        ShowLevelUpPopup();
        StartCoroutine(checkTutorials);
        StartCoroutine(TryShowRateusPopup());
    }
    #endregion

    //Camera calculations onStartScreen
    public void CameraEndMissionBehaviour()
    {
        MapCameraController camera = MainMenuMapLoader.Instance.MapCamera;
        TierMap currentMap = MainMenuMapLoader.Instance.CurrentTier;

        string missionId = LastMissionId;
        // With no recorded mission, or after a tier's last mission, the camera simply starts at
        // the newest unlocked mission.
        if (string.IsNullOrEmpty(missionId) || missionId == LastTier1Mission || missionId == LastTier2Mission)
        {
            var mission = currentMap.getLastUnlockedMission();
            camera.Setup(mission.GetMissionObject().Position);
        }
        else if(LastMissionStatus == "win")
        {
            // After a win, the camera starts at the mission just played, falling back to the
            // newest unlocked one, and then travels to the newest unlocked mission.
            StoryMission mission = currentMap.GetMission(missionId) as StoryMission;
            if (mission == null)
                mission = currentMap.getLastUnlockedMission();

            camera.Setup(mission.GetMissionObject().Position, 0.4f);
            mission = currentMap.getLastUnlockedMission();

            camera.Show(mission.GetMissionObject().Position, 1.5f);

        }
        else
        {
            // Any other status keeps the camera on the mission just played.
            StoryMission mission = MainMenuMapLoader.Instance.CurrentTier.GetMission(missionId) as StoryMission;
            if (mission == null)
                mission = currentMap.getLastUnlockedMission();

            camera.Setup(mission.GetMissionObject().Position, 0.4f);
            camera.Show(mission.GetMissionObject().Position, 0.5f);
        }
    }

    private void ShowLevelUpPopup()
    {
        // The static pair outlives panel reloads. A new hero only records a baseline, while a
        // level change of the same hero shows the popup: with 4 recorded and the hero now at 5,
        // the popup shows once and 5 is recorded.
        if (PlayerInfo.HasActiveHero && prevHeroName != PlayerInfo.ActiveHero.HeroName)
        {
            prevHeroName = PlayerInfo.ActiveHero.HeroName;
            prevHeroLevel = PlayerInfo.ActiveHero.Level;
        }
        else
        {
            if (prevHeroLevel != PlayerInfo.ActiveHero.Level)
            {
                prevHeroLevel = PlayerInfo.ActiveHero.Level;
                NavigationPanel.Instance.ShowLevelUpPopup();
            }
        }
    }

    private static string prevHeroName = null;
    private static int prevHeroLevel;

    IEnumerator WorldMapShow()
    {
        // After two frames, the world map waits until the camera stops, the level-up popup and the
        // dialog chain are done, and no tutorial is working.
        yield return 0;
		yield return 0;
        while (MainMenuMapLoader.Instance.MapCamera.IsMove ||
               NavigationPanel.Instance.LevelUpPopup.Shown ||
               isDialogShow ||
               Tutorial.TutorialManager.MainMenu.IsWork)
        {
            yield return 0;
        }
        NavigationPanel.Instance.ShowWorldMap();
        yield break;
    }

    IEnumerator DialogShow()
    {
        isDialogShow = true;
		yield return 0;
		yield return 0;

        while (MainMenuMapLoader.Instance.MapCamera.IsMove)
			yield return 0;
        
        while (NavigationPanel.Instance.LevelUpPopup.Shown)
			yield return 0;

        // By operator grouping this reads as (id set and status win) or id equals the welcome id,
        // so the welcome story shows whatever the status. The id is cleared before the dialog
        // opens, so the story does not show again.
        if ((!string.IsNullOrEmpty(LastMissionId)) && ((LastMissionStatus == "win")) || LastMissionId == WelcomeDialogMissionId)
        {
            CymeVik.Localization.MissionStory dialogRaw = CymeVik.Localization.GetStoryMessages(PlayerInfo.ActiveHero.HeroId, LastMissionId);
            LastMissionId = string.Empty;
            if (dialogRaw != null)
            {
              DialogManager.Instance.ShowDialog(new DialogContext(dialogRaw));
              // IsShow turns false once the Dialog destroys itself after the player's final skip.
              while (DialogManager.Instance.IsShow)
                 yield return 0;
            }
        }
        // The nested routines are stepped by hand and their Current is yielded on. This way Unity
        // still applies their WaitForFixedUpdate waits while isDialogShow stays true.
        IEnumerator enumer = ShowDailyRewardIfNeeded();
        while (enumer.MoveNext())
            yield return enumer.Current;
        enumer = ShowShopsDiscountIfNeeded();
        while (enumer.MoveNext())
            yield return enumer.Current;
        isDialogShow = false;
    }

    IEnumerator ShowDailyRewardIfNeeded()
    {
        DateTime now = ConnectionManager.Instance.GetServerTime();
        // The latest reset moment is today's date plus the reset time, moved back a day if it is
        // still ahead. At 03:00 with a 05:00 reset, it is yesterday 05:00.
        DateTime reset_time = now.Date + MissionsDB.Instance.DailyRewardsResetTime;
        if(reset_time > now)
            reset_time = reset_time.AddDays(-1);
        if (reset_time > PlayerInfo.Instance.LastDailyRewardTime)
        {
            foreach (var hero in PlayerInfo.Instance.Heroes)
            {
                // Rewards show at most once, as soon as any hero has completed the daily rewards
                // mission, and the routine waits while the rewards or mail panel is open.
                if (hero.CampaignInfo.IsMissionAccomplished(StatsDB.DailyRewardsMission))
                {
                    NavigationPanel.Instance.ShowDailyRewards();
                    while (NavigationPanel.Instance.DailyRewards.gameObject.activeSelf || NavigationPanel.Instance.Mail.gameObject.activeSelf)
                        yield return new WaitForFixedUpdate();
                    break;
                }
            }
        }
    }

    IEnumerator ShowShopsDiscountIfNeeded()
    {
        string discountId = ShopDiscountPopup.GetActiveDiscountToShow();
        if (!string.IsNullOrEmpty(discountId))
        {
            bool done = false;
            PopupWindowManager.Instance.ShowShopDiscount(discountId, delegate() { done = true; }, false);
            while (!done)
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }

    IEnumerator CheckTutorials()
    {        
        yield return 0;
        yield return 0;
        while (NavigationPanel.Instance.LevelUpPopup.Shown)
            yield return 0;
        while (isDialogShow)
            yield return 0;

        // Tutorials are skipped if the tier map is no longer the shown panel after the waits.
        if(NavigationPanel.Instance.ShowedPanel != NavigationPanel.PanelId.TierMap)
            yield break;

        // Tutorials are tried in a fixed priority order. The first one needed starts, and the rest
        // are skipped until the next Show.
        if (!CheckAndStartTutorial(MenuTotorials.FirstMission))
        {
            if (!CheckAndStartTutorial(MenuTotorials.Trainer))
            {
                if (!CheckAndStartTutorial(MenuTotorials.Inventory))
                {
                    if (!CheckAndStartTutorial(MenuTotorials.QuestPart1))
                    {
                        if (CheckAndStartTutorial(MenuTotorials.BlackSmithUpgrade))
                        {
                        }
                    }
                }
            }
        }
    }

    bool CheckAndStartTutorial(MenuTotorials tutorialId)
    {
        if (TutorialManager.MainMenu.CheckNeedTutorial(tutorialId))
        {
            TutorialManager.MainMenu.Play(tutorialId);
            return true;
        }
        return false;
    }

    IEnumerator TryShowRateusPopup()
    {
        // The rate-us popup appears only when it is not blocked and its unlock mission is
        // complete, and only after the level-up popup, the dialog chain and any tutorial have
        // finished.
        if(RateUsTimer.BlockPopup)
            yield break;

        if(!TutorialConnectionWraper.MissionIsComplete(StatsDB.UnlockRateusPopupMissionId))
            yield break;

        yield return 0;
        yield return 0;
        while (NavigationPanel.Instance.LevelUpPopup.Shown)
            yield return 0;
        while (isDialogShow)
            yield return 0;

        yield return 0;
        yield return 0;
        yield return 0;
        while (TutorialManager.MainMenu.IsWork)
            yield return 0;

        RateUsTimer.TryShowRateUsPopup();
    }

    public void GoToMission(string MissionId)
    {
        MissionBase mission = MainMenuMapLoader.Instance.CurrentTier.GetMission(MissionId);
        if (mission == null)
        {
            Debug.LogError(string.Format("Wrong mission id {0}.", MissionId));
            return;
        }
        MissionButtonManager.Instance.MissionChoosed(mission.gameObject.GetComponent<MissionMapObject>());
    }

    public void GoToLastMission()
    {
        StoryMission mission = MainMenuMapLoader.Instance.CurrentTier.getLastUnlockedMission();
        if (mission == null)
        {
            Debug.LogError("No missions available!");
            return;
        }
        MissionButtonManager.Instance.MissionChoosed(mission.gameObject.GetComponent<MissionMapObject>());
    }

    public void onMissionSelected(MissionBase mission)
    {
        // Dungeon and survival missions get their own popups; any other mission type opens the
        // details popup.
        if (mission is DungeonMission)
        {
            DungeonMapPopup.ShowDungeon(mission.MissionId);
        }
        else if (mission is SurvivalMission)
        {
            SurvivalPopup.ShowPopup(mission as SurvivalMission);
        }
        else
        {
            MissionDetailsPopup.ShowPopup(mission);
        }
    }
}
