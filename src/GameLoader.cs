using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CymeVik;
using BansheeGz.BGSpline.Components;

/// <summary>
/// Основной скрипт, отвечающий за запуск и остановку боевой части игры, сохранение прогресса. 
/// </summary>
public class GameLoader : MonoBehaviour
{
    private const string WelcomeMissionId = "welcom_mission";

    /// <summary>
    /// Id миссии для загрузки при запуске из сцены боя. Используется сейчас только для быстрого запуска боя из Unity Editor.
    /// </summary>
    public string editorMissionId;

    public static bool IsDungeonFinished = false;
    public static bool IsDungeonCollapsed = false;
    public static bool IsMissionAccomplishedBeforeStart = true;

    private GameObject EnemiesCacheRoot; //In order to start enemy skeleton animation cache right away

    public static GameController Game
    {
        get;
        private set;
    }

    public static GameLoader Instance
    {
        get;
        private set;
    }

    public static StartDungeonData CurrentDungeonData
    {
        get;
        private set;
    }

    public static StartMissionData CurrentMissionData
    {
        get;
        private set;
    }

    public static StartMissionData NextMissionData
    {
        get;
        private set;
    }

    /// <summary>
    /// Return information about loaded mission.
    /// </summary>
    public static MissionsDB.MissionInfo CurrentMissionInfo
    {
        // Requires CurrentMissionData to be set. Start reads this before anything else.
        get
        {
            return MissionsDB.Instance.GetMissionInfo(CurrentMissionData.MissionId);
        }
    }


    public class MissionRewards
    {
        public int Experience, Gold, SurvivalPoints;
        public List<ItemsDB.RewardItemInfo> Items;

        public MissionRewards(int experience, int gold, int survivalPoints, List<ItemsDB.RewardItemInfo> items)
        {
            Experience = experience;
            Gold = gold;
            Items = items;
            SurvivalPoints = survivalPoints;
        }

        public MissionRewards()
        {
            Experience = 0;
            Gold = 0;
            Items = new List<ItemsDB.RewardItemInfo>();
            SurvivalPoints = 0;
        }
    }

    public class StartMissionData
    {
        public string GameGuid;
        public string MissionId;
        public List<KeyValuePair<int, ItemsDB.RewardItemInfo>> RewardItems;    // room index to reward item info
        public int RewardExperience, RewardGold;
        public int DifficultyLevel;
        public List<EnemySpawnController.PackInfo> EnemiesPacks;    // list of enemies spawned in rooms
        public Dictionary<HeroStats.ScrollType, int> Boosts;    // scroll type and their amount in player's stack
    }

    public class StartDungeonData
    {
        public string DungeonGameGuid;
        public string DungeonId;
        public int BranchIdx;
        public int CurrentRoomIdx;
        public MissionRewards AllRoomsRewards;
    }

    /// <summary>
    /// Принудительно выполняет завершение сцены боя и загрузку сцены главного меню.
    /// </summary>
    public static void EndLevel()
    {
        ResetOnExit();
        SceneLoader.LoadScene("MainMenu", "MainMenuLoadingScreen");
    }

    public static void EndWelcomeLevel()
    {
        ResetOnExit();
        SceneLoader.LoadScene("LoginScreen", "DefaultLoadingScreen");
    }

    /// <summary>
    /// Whenever game finished, update information on game end.
    /// </summary>
    /// <param name="isFinished">If current game was dungeon and player returned
    /// to the base - it's finished.</param>
    /// <param name="isCollapsed">Dungeon player points are zerowed and
    /// collapsing animation is played if this flag is set.</param>
    /// <param name="dungeonData">Information about dungeon to update.</param>
    /// <param name="nextMissionData">Information about next room in the
    /// dungeon.</param>
    public static void UpdateDungeonData(bool isFinished, bool isCollapsed,
                                         StartDungeonData dungeonData,
                                         StartMissionData nextMissionData)
    {
        // Updates information indicating if currently played mission is a
        // dungeon room or battle mission.
        GameLoader.IsDungeonFinished = isFinished;
        GameLoader.IsDungeonCollapsed = isCollapsed;
        // Also replaces the dungeon data used by StartDungeonNextRoom. A null nextMissionData
        // makes StartDungeonNextRoom do nothing.
        GameLoader.CurrentDungeonData = dungeonData;
        GameLoader.NextMissionData = nextMissionData;
    }

    /// <summary>
    /// Start the mission with the given id.
    /// </summary>
    public static void StartMission(string missionId)
    {
        AudioManager.Instance.StopMusic();
        // Recorded before the request, so later code can tell whether the mission was already
        // accomplished before this run.
        IsMissionAccomplishedBeforeStart = PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(missionId);
        Connection.ConnectionManager.Instance.StartMission(new Connection.StartMissionContext(missionId, onReadyToStartMission));
    }

    /// <summary>
    /// Check if currently loaded mission is a Welcome Scene, which serves as tutorial.
    /// </summary>
    /// <returns>True if Welcome Scene is currently loaded, false otherwise.</returns>
    public static bool IsTutorialMissionLoaded()
    {
        return (CurrentMissionData != null) && (CurrentMissionData.MissionId == WelcomeMissionId);
    }

    /// <summary>
    /// Start Welcome Scene without being connected to server.
    /// </summary>
    public static void StartTutorialMission()
    {
        MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(WelcomeMissionId);
        // Start data is built locally, so the tutorial can run without a server connection.
        CurrentMissionData = ConnectionLayer.ConnectionLocal.StartMissionHandler.InitStartMissionData(WelcomeMissionId);
        Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionLoadStart", WelcomeMissionId, 0);
        // The intro loading screen is skipped for players in the SkipIntro A/B group.
        string loadingScreen = (Connection.ConnectionManager.Instance.GetABGroupValue(Connection.ConnectionManager.ABGroups.SkipIntro)) ?
                                "GameplayLoadingScreen" : "IntroLoadingScreen";
        SceneLoader.LoadScene(missionInfo.GameSceneName, loadingScreen);
    }

    /// <summary>
    /// Start a (new) mission for a dungeon and branch. Should be a first room in the dungeon.
    /// Sets CurrentMissionData to the first mission of dungeonId-branch-0
    /// </summary>
    /// <param name="dungeonId">Dungeon to start.</param>
    /// <param name="branchIdx">Which dungeon branch to play.</param>
    public static void StartDungeonBranch(string dungeonId, int branchIdx)
    {
        Connection.ConnectionManager.Instance.StartDungeonBranch(new Connection.StartDungeonBranchContext(OnStartBranchDone, dungeonId, branchIdx));
    }

    /// <summary>
    /// Active dungeon branch is already updated in the DB. Read new data and start next room.
    /// </summary>
    public void StartDungeonNextRoom()
    {
        // Only does something when UpdateDungeonData has supplied a next room. The pending room is
        // consumed so it cannot be started twice.
        if (NextMissionData != null)
        {
            CurrentMissionData = NextMissionData;
            NextMissionData = null;
            // Dungeon rooms take their scene from the dungeon's own MissionInfo, not from the
            // room's mission id.
            MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(CurrentDungeonData.DungeonId);
            SceneLoader.LoadScene(missionInfo.GameSceneName, "GameplayLoadingScreen");
        }
    }

    /// <summary>
    /// Запрос на рестарт игры (для миссий).
    /// В отличие от StartMission рестартует именно текущую миссию.
    /// </summary>
    public void RestartGame()
    {
        // Captured before the server call, so it reflects the state before this attempt rather
        // than after it.
        IsMissionAccomplishedBeforeStart = PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(CurrentMissionData.MissionId);
        Connection.ConnectionManager.Instance.StartMission(new Connection.StartMissionContext(CurrentMissionData.MissionId, onRestartMissionRequestDone));
    }

    /// <summary>
    /// Response for manual restart mission after 'try again' was pushed.
    /// Same behaviour as onReadyToStartMission, except for not starting new client session.
    /// </summary>
    /// <param name="context">Server response.</param>
    private void onRestartMissionRequestDone(Connection.ConnectionHandlerContext context)
    {
        // The restart keeps the scene already loaded, so SceneLoader.ReadyToPlay is not raised
        // again. Spawners are re-initialized, the game-over popup is hidden and OnReadyToPlay is
        // called directly.
        if (context.Success)
        {
            Connection.StartMissionContext missionContext = context as Connection.StartMissionContext;
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionRestarted", missionContext.MissionId, 0);
            CurrentMissionData = missionContext.StartMissionData;
            Game.InitEnemySpawners();
            Game.UI.gameoverPopup.HidePopup();
            OnReadyToPlay(null, null);
        }
        else
        {
            Debug.LogError("Failed to start mission, server returned '" + context.ErrorCode + "'!");
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_HEADER"),
                                                                                                               Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"),
                                                                                                               Localization.LocalizedString("UI_BTN_RETRY"), Localization.LocalizedString("UI_BTN_CANCEL"), (bool retry) =>
            {
                if (retry)
                {
                    RestartGame();
                }
                else
                {
                    EndLevel();
                }
            }));
        }
    }

    /// <summary>
    /// Response for mission start: replaces MissionInfo in DB and starts actual loading.
    /// </summary>
    /// <param name="context">Server response.</param>
    private static void onReadyToStartMission(Connection.ConnectionHandlerContext context)
    {
        Connection.StartMissionContext missionContext = context as Connection.StartMissionContext;
        if ((context.Success) && (missionContext != null))
        {
            MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(missionContext.MissionId);
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionLoadStart", missionInfo.MissionId, 0);
            CurrentMissionData = missionContext.StartMissionData;
            SceneLoader.LoadScene(missionInfo.GameSceneName, "GameplayLoadingScreen");
        }
        else
        {
            Debug.LogError("Failed to start mission, server returned '" + context.ErrorCode + "'!");
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_HEADER"),
                                                                                      Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"),
                                                                                      null));
        }
    }

    /// <summary>
    /// Start next room in selected dungeon branch.
    /// Response callback for start room (dial).
    /// Response will give first mission to play in the dungeonId-branchIdx-0.
    /// </summary>
    /// <param name="context">Server response.</param>
    private static void OnStartBranchDone(Connection.ConnectionHandlerContext context)
    {
        if (context.Success)
        {
            // Save new missions to play in branch and in global info
            Connection.StartDungeonBranchContext dungeonContext = context as Connection.StartDungeonBranchContext;
            CurrentDungeonData = dungeonContext.DungeonData;
            CurrentMissionData = dungeonContext.FirstMissionData;

            // A freshly started branch is never finished, whatever the previous dungeon left in
            // this static flag.
            IsDungeonFinished = false;

            // Get missions and dungeons statistics - simple events
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionLoadStart", CurrentDungeonData.DungeonId, 0);

            MissionsDB.MissionInfo missionInfo = MissionsDB.Instance.GetMissionInfo(CurrentDungeonData.DungeonId);
            SceneLoader.LoadScene(missionInfo.GameSceneName, "GameplayLoadingScreen");
        }
        else
        {
            Debug.LogError("Failed to start mission, server returned '" + context.ErrorCode + "'!");
        }
    }

    /// <summary>
    /// Обработка запуска игры.
    /// </summary>
    private void Awake()
    {
        // Kept static so callbacks and static methods can reach the live loader.
        Instance = this;

        //Subscribing for ready to play event
        SceneLoader.ReadyToPlay += OnReadyToPlay;

        if (AudioManager.Instance)
        {
            // UI sounds come from this scene's component while the battle scene is loaded.
            AudioManager.Instance.UISoundList = gameObject.GetComponent<UISoundList>();
        }
    }

    /// <summary>
    /// Загрузка игрового уровня.
    /// </summary>
    /// <returns>Ресурс.</returns>
    private IEnumerator Start()
    {
        Connection.ConnectionManager.Instance.LogScreen("Gameplay");

        // The game prefab is loaded asynchronously, so the loading screen keeps updating.
        ResourceRequest loader = Resources.LoadAsync(CurrentMissionInfo.GamePrefabName);
        while (!loader.isDone)
        {
            yield return loader;
        }
        GameObject gamePrefab = loader.asset as GameObject;
        if (gamePrefab == null)
        {
            Debug.LogError("Game prefab '" + CurrentMissionInfo.GamePrefabName + "' not found!");
            EndLevel();
            yield break;
        }
        GameObject gameplayObject = Instantiate(gamePrefab);
        // Game has to be set before AfterLoadGamePrefab and the enemy loading, which both read it.
        Game = gameplayObject.GetComponent<GameController>();
		
		// Runs after the game prefab exists, because the extra spawners look up its rooms.
		AfterLoadGamePrefab();

        // The nested coroutine is stepped by hand so its yields pass through this coroutine, and
        // an early yield break inside it just ends the loop.
        IEnumerator enemiesLoading = LoadEnemiesPrefabs();
        while (enemiesLoading.MoveNext())
        {
            yield return enemiesLoading.Current;
        }
		
		MissionsDB.LoadPacksForMisssion(CurrentMissionInfo.MissionId);
    }

    private void AfterLoadGamePrefab()
    {
        AdditionalRoomSpawner[] roomSpawners = FindObjectsOfType<AdditionalRoomSpawner>();
        foreach (AdditionalRoomSpawner ars in roomSpawners)
        {
            GameplayRoom room = null;
            foreach (GameplayRoom r in Game.Rooms)
            {
                if (r.RoomIndex == ars.RoomIdx)
                {
                    room = r;
                    break;
                }
            }
            if (room == null)
            {
                Debug.LogError("Wrong room idx (" + ars.RoomIdx + ") in additional spawner '" + ars.Info.Name + "' (" + ars.name + ")");
                continue;
            }
            // Extra spawners have to be added before InitEnemySpawners below, or they would not be
            // included.
            room.EnemySpawner.spawners.Add(ars.Info);
        }
		
		Game.InitEnemySpawners();
    }

    public class CachedEnemyUnit
    {
        public UnitLoader EnemyLoader;
        public Dictionary<string, GameObject> CachedSkins;
    }

    private Dictionary<string, CachedEnemyUnit> EnemyUnitsCache = new Dictionary<string, CachedEnemyUnit>();

    /// <summary>
    /// Rebuilds the enemy cache for the current mission's packs. Loaders and skin instances already
    /// cached are carried over, only missing ones are loaded, and entries not needed any more are
    /// destroyed first. Example: old cache A{s1,s2}, B{s1}; packs need A/s1 and C/s1. A/s1 is kept,
    /// A/s2 and B/s1 are destroyed, B's loader prefab is unloaded, then C is loaded and C/s1 is
    /// instantiated.
    /// </summary>
    private IEnumerator LoadEnemiesPrefabs()
    {
        Dictionary<string, CachedEnemyUnit> newEnemiesCache = new Dictionary<string, CachedEnemyUnit>();
        List<string> enemiesToLoad = new List<string>();
        List<KeyValuePair<string, string>> skinsToLoad = new List<KeyValuePair<string, string>>();
        // go through all packs for this game and group enemies in the new cache
        foreach (EnemySpawnController.PackInfo pack in CurrentMissionData.EnemiesPacks)
        {
            foreach (MissionsDB.PackMember member in pack.Members)
            {
                // user did not already loaded this enemy
                if (!newEnemiesCache.ContainsKey(member.EnemyId))
                {
                    // Stays null for enemies that are not cached yet; it is filled in after the
                    // async load below, once the enemy id is in EnemyUnitsCache.
                    UnitLoader enemyLoader = null;
                    // if this enemy is already in the cache, keep it
                    if (EnemyUnitsCache.ContainsKey(member.EnemyId))
                    {
                        enemyLoader = EnemyUnitsCache[member.EnemyId].EnemyLoader;
                    }
                    else // otherwise add it to the list of new things to load
                    {
                        enemiesToLoad.Add(member.EnemyId);
                    }
                    // Each new entry starts with an empty skin map that is filled below, so skins
                    // from the old cache are carried over one by one rather than as a whole map.
                    newEnemiesCache.Add(member.EnemyId, new CachedEnemyUnit() { EnemyLoader = enemyLoader, CachedSkins = new Dictionary<string, GameObject>() });
                }
                // if this skin of enemy is not already loaded
                if (!newEnemiesCache[member.EnemyId].CachedSkins.ContainsKey(member.SkinName))
                {
                    // check if this enemy is already in the cache and it's skin is retained
                    if (EnemyUnitsCache.ContainsKey(member.EnemyId) &&
                        EnemyUnitsCache[member.EnemyId].CachedSkins.ContainsKey(member.SkinName))
                    {
                        // Reuses the already instantiated skin object instead of creating it
                        // again.
                        newEnemiesCache[member.EnemyId].CachedSkins.Add(member.SkinName, EnemyUnitsCache[member.EnemyId].CachedSkins[member.SkinName]);
                    }
                    else // otherwise add it to the list of new skins to load
                    {
                        skinsToLoad.Add(new KeyValuePair<string, string>(member.EnemyId, member.SkinName));
                        // A null placeholder keeps a second pack member with the same skin from
                        // queueing it twice. It is replaced by the instance created below.
                        newEnemiesCache[member.EnemyId].CachedSkins.Add(member.SkinName, null);
                    }
                }
            }
        }
        // list of pure skin prefabs for un loading, they're not used as Resources, but kept as cache to start skeleton animation and other stuff beforehand
        List<GameObject> prefabsToUnload = new List<GameObject>();
        // first find what doesn't need anymore to get rid of unused data as soon as possible
        foreach (KeyValuePair<string, CachedEnemyUnit> cachedUnit in EnemyUnitsCache)
        {
            // An enemy missing from the new cache loses all its skins and its loader prefab. An
            // enemy that stays loses only the skins it no longer uses.
            bool deleteAllSkins = (!newEnemiesCache.ContainsKey(cachedUnit.Key));
            foreach (KeyValuePair<string, GameObject> pair in cachedUnit.Value.CachedSkins)
            {
                // delete all skins if this enemy if no more needed, or just this skin
                if (deleteAllSkins || (!newEnemiesCache[cachedUnit.Key].CachedSkins.ContainsKey(pair.Key)))
                {
                    // DestroyImmediate frees the skin right away, before new assets start loading.
                    DestroyImmediate(pair.Value);
                }
            }
            if (deleteAllSkins)
            {
                prefabsToUnload.Add(cachedUnit.Value.EnemyLoader.gameObject);
            }
        }
        foreach (GameObject go in prefabsToUnload)
        {
            Resources.UnloadAsset(go);
        }
        // copy new ready cache
        EnemyUnitsCache = newEnemiesCache;
        // load new things
        foreach (string enemyId in enemiesToLoad)
        {
            string loaderResourceName = "Units/Enemies/" + enemyId;
            ResourceRequest request = Resources.LoadAsync<GameObject>(loaderResourceName);
            while (!request.isDone)
            {
                // Yields the request each frame until it completes, so loading does not block the
                // frame.
                yield return request;
            }
            GameObject loaderObject = request.asset as GameObject;
            UnitLoader loader = loaderObject ? loaderObject.GetComponent<UnitLoader>() : null;
            if ((!loader) || (!loader.UnitPrefab))
            {
                Debug.LogError("Failed to load UnitLoader resource for unit '" + enemyId + "' from path '" + loaderResourceName + "', or this loader does not hold a prefab!");
                // A missing loader or prefab makes the mission unplayable, so the battle is left
                // completely.
                EndLevel();
                yield break;
            }
            EnemyUnitsCache[enemyId].EnemyLoader = loader;
        }
        // create cache root object as underlying parent for all skins prefabs
        if (!EnemiesCacheRoot)
        {
            EnemiesCacheRoot = new GameObject();
        }
        else
        {
            // The root was deactivated at the end of an earlier load. It is active again while new
            // skins are parented to it.
            EnemiesCacheRoot.SetActive(true);
        }
        foreach (KeyValuePair<string, string> enemySkin in skinsToLoad)
        {
            // A failure on one skin is logged, and the rest still load. That skin's cache slot
            // stays null.
            try
            {
                GameObject prefab = EnemyUnitsCache[enemySkin.Key].EnemyLoader.UnitPrefab;
                // -1 sets every bit of the mask, so the agent may walk on all navmesh areas. This
                // changes the shared prefab, so it also affects every later instance.
                prefab.GetComponent<NavMeshAgent>().areaMask = -1;
                GameObject enemy = Instantiate(prefab);
                // Spine skin is applied on the cached instance, so the skeleton is built before
                // battle.
                enemy.GetComponentInChildren<SkeletonRenderer>().ResetWithSkin(enemySkin.Value);
                enemy.transform.parent = EnemiesCacheRoot.transform;
                newEnemiesCache[enemySkin.Key].CachedSkins[enemySkin.Value] = enemy;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Failed to load skin '" + enemySkin.Value + "' for enemy: " + enemySkin.Key + ".\nException: " + ex.ToString());
            }
        }
        // Deactivate root so objects are kept but not enabled, in particular they are not updated
        // so skeleton animations are kept paused and will start only when this object is activated
        EnemiesCacheRoot.SetActive(false);
        // Frees assets that are no longer referenced after the skins and loaders above were
        // dropped.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads the enemy loader synchronously and caches it without skins. Already cached ids are
    /// left as they are.
    /// </summary>
    public void LoadEnemyPrefab(string enemyId)
    {
        if (!EnemyUnitsCache.ContainsKey(enemyId))
        {
            string loaderResourceName = "Units/Enemies/" + enemyId;
            GameObject loaderObject = Resources.Load<GameObject>(loaderResourceName);
            UnitLoader loader = loaderObject ? loaderObject.GetComponent<UnitLoader>() : null;
            if ((!loader) || (!loader.UnitPrefab))
            {
                Debug.LogError("Failed to load UnitLoader resource for unit '" + enemyId + "' from path '" + loaderResourceName + "', or this loader does not hold a prefab!");
                return;
            }
            EnemyUnitsCache.Add(enemyId, new CachedEnemyUnit() { EnemyLoader = loader, CachedSkins = new Dictionary<string, GameObject>() });
        }
    }

    /// <summary>
    /// Returns null and logs for ids that were never cached.
    /// </summary>
    public GameObject GetEnemyPrefab(string enemyId)
    {
        if (!EnemyUnitsCache.ContainsKey(enemyId))
        {
            Debug.LogError("Unknown enemy Id '" + enemyId + "'!");
            return null;
        }

        return EnemyUnitsCache[enemyId].EnemyLoader.UnitPrefab;
    }

    /// <summary>
    /// Принудительный запуск игры.
    /// </summary>
    private IEnumerator ForceStartWithDelay()
    {
        // Gives the scene a second before play starts without waiting for ReadyToPlay.
        yield return new WaitForSeconds(1.0f);
        OnReadyToPlay(null, null);
    }

    /// <summary>
    /// Starts fighting after all boosts are applied (called from startPopup)
    /// </summary>
    public void Fight()
    {
        // The game is started first, then the boosts chosen in the start popup are applied.
        Game.OnGameStart();
        Game.ApplyPlayersBoosts(Game.UI.startPopup.Boosts);
    }

    /// <summary>
    /// Обработчик загрузки уровня.
    /// </summary>
    /// <param name="sender">Объект, инициировавший событие.</param>
    /// <param name="e">Параметры события.</param>
    private void OnReadyToPlay(object sender, System.EventArgs e)
    {
        // Players who cannot use boosts skip the start popup and go straight into the fight.
        if (PlayerInfo.ActiveHero.CanUseBoosts())
        {
            Game.UI.startPopup.ShowPopup();
        }
        else
        {
            Fight();
        }
    }

    /// <summary>
    /// Do all needed cleanup actions to switch saves and/or user account
    /// </summary>
    private static void ResetOnExit()
    {
        if (Instance)
        {
            // Only a live loader has a cache to clean. Static callers may run after it is gone.
            Instance.CleanupCache();
        }
        // Restores normal time in case the battle left the game paused or slowed.
        Time.timeScale = 1.0f;
        // Need to reset references to game and self, as this script do not get destructed.
        GameLoader.Game = null;
        GameLoader.Instance = null;
        // reset cache to not keep reference to scriptable object
        EffectsManager.ClearAllCache();
    }

    private void CleanupCache()
    {
        // cleanup prefabs
        if (EnemyUnitsCache != null)
        {
            foreach (KeyValuePair<string, CachedEnemyUnit> cachedUnit in EnemyUnitsCache)
            {
                foreach (KeyValuePair<string, GameObject> pair in cachedUnit.Value.CachedSkins)
                {
                    Destroy(pair.Value);
                }
            }
            // After cleanup the cache is null, not empty. ResetOnExit clears Instance right after
            // this.
            EnemyUnitsCache = null;
        }
        if (EnemiesCacheRoot)
        {
            // Destroying the root also destroys any skin instances still parented to it.
            Destroy(EnemiesCacheRoot);
        }
    }

    /// <summary>
    /// Завершение работы игры.
    /// </summary>
    private void OnDestroy()
    {
        SceneLoader.ReadyToPlay -= OnReadyToPlay;
        Instance = null;
    }
}
