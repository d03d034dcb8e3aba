/*
 * Runs one gameplay session on a Unity MonoBehaviour, from scene loading and hero spawning through
 * enemy kills, room changes and the time limit, to reporting the result to the server and showing
 * the game-over popup. Start loads the scene graphics and borders; GameLoader later calls
 * InitEnemySpawners and OnGameStart, which clears the previous run and starts the StartGame
 * coroutine. Enemy deaths advance rooms until none remain, then lead to victory; the avatar's
 * death or a non-survival timeout leads to defeat. Both outcomes play an effect and then send a
 * claim whose callback sets gameOverClaimed and shows rewards. The gameResult state decides which
 * events still have an effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tutorial;
using CymeVik;
using Common.Operations;
using ScrollType = HeroStats.ScrollType;

using Random = UnityEngine.Random;


/// <summary>
/// Holds the mission state that HUD, tutorial, cutscene and connection callbacks read and change
/// during one run, including restarts and revives.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// These four values are only written to TierMapPanel.LastMissionStatus by
    /// SetMissionIDAndResult.
    /// </summary>
    public const string WinStatus = "win";
    public const string LoseStatus = "lose";
    public const string RepeatStatus = "repeat";
    public const string GiveUpStatus = "give up";

    public PlayerSpawner playerSpawner;
	public PlayerSpawner henchmanSpawner;
    public string sceneToLoad;
	public Transform StartMissionTargetAnchor;

    /// <summary>
    /// Reassigned to a new list on each start and on cleanup, so any outside reference to the old
    /// list goes stale.
    /// </summary>
    public List<BaseHeroController> spawnedHenchmen = new List<BaseHeroController>();

    //////////////////////////////////////////////////

    public List<BaseHeroController> AllHeroes = new List<BaseHeroController>();
    public List<BaseEnemyController> AllEnemies = new List<BaseEnemyController>();
    
    /// <summary>
    /// Filled once by findSceneBorders during Start; it stays null until the scene graphics have
    /// finished loading.
    /// </summary>
    public List<Collider2D> sceneBoundsColliders { get; private set; }
	
	public int CurrentRoomIndex { get; private set; }

	/// <summary>
	/// Indexes the sorted Rooms list, so it and the next two properties need Awake to have run and
	/// CurrentRoomIndex to be in range.
	/// </summary>
	public GameplayRoom CurrentRoom 
	{
		get { return Rooms[CurrentRoomIndex]; }
	}
	public EnemySpawnController EnemySpawner
	{
		get { return Rooms[CurrentRoomIndex].EnemySpawner; }
	}

	public int RoomLayer
	{
		get { return Rooms[CurrentRoomIndex].RoomLayer; }
	}

    /// <summary>
    /// A value of -1 or 0 turns the countdown in Update off; StartGame sets it from the mission's
    /// TimeLimit.
    /// </summary>
    private float gameTimerSeconds = -1.0f;

    public bool IsGameFinished 
	{
        get
        {
            return gameResult == GameResult.victory || gameResult == GameResult.defeated;
        }
    }
	
	/// <summary>
	/// Counts as false while time is stopped by SetPaused, so onVictory and onDefeated do nothing
	/// during an ordinary pause.
	/// </summary>
	public bool IsGameInProgress 
	{
        get
        {
            return gameResult == GameResult.gameInProgress && !IsPaused();
        }
    }

	public GameResult gameResult { get; private set; }

	public GameplayUI UI { get; private set; }


	public int RevivesCount
	{
        get;
        private set;
	}



    /// <summary>
    /// Set only after the server accepts the claim, and cleared on restart or revive; BackToMenu
    /// refuses to leave until it is set.
    /// </summary>
    private bool gameOverClaimed = false;

    public void BackToMenu()
    {
        if (!gameOverClaimed)
        {
            Debug.LogError("Can't back to Main Menu - game result is not claimed yet!");
            return;
        }

        GameLoader.EndLevel();
    }

    /// <summary>
    /// Tutorial missions skip the tutorial instead of losing. If a claim has already gone through,
    /// the level just ends. Otherwise the loss is reported with no kills and no kill stats, only
    /// the potions used.
    /// </summary>
    public void GiveUp()
    {
        if (GameLoader.IsTutorialMissionLoaded())
        {
            SetPaused(false);
            TutorialManager.GamePlay.SkipTutorialButton.SkipPressed();
        }
        else if (gameOverClaimed)
        {
            GameLoader.EndLevel();
        }
        else
        {
            if (!TutorialManager.IsFistTutorialPassed())
            {
                TutorialManager.GamePlay.MakeTutorialCompleted(GameTutorial.FirstStart, null);
            }

            // Runs before gameResult becomes defeated, so a mission not yet accomplished is
            // recorded with the give-up status while the game is in progress, not the lose status.
            SetMissionIDAndResult();

            gameResult = GameResult.defeated;

            claimGiveUp();
        }
    }

    /// <summary>
    /// Dungeon missions report a defeated room with the dungeon and room ids; every other game type
    /// sends a plain mission claim. Both use onGiveUpComplete as their callback.
    /// </summary>
    private void claimGiveUp()
    {
        if (GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Dungeon)
        {
            var context = new Connection.ClaimDungeonRoomResultsContext(onGiveUpComplete,
                            GameLoader.CurrentDungeonData.DungeonId,
                            GameLoader.CurrentDungeonData.DungeonGameGuid,
                            GameLoader.CurrentMissionData.GameGuid,
                            GameLoader.CurrentDungeonData.CurrentRoomIdx,
                            GameResult.defeated,
                            usedPotions,
                            0,
                            new Dictionary<string, int>());

            Connection.ConnectionManager.Instance.ClaimDungeonRoomResults(context);
        }
        else
        {
            var context = new Connection.ClaimMissionRewardsContext(GameLoader.CurrentMissionData.GameGuid, GameLoader.CurrentMissionData.MissionId, GameResult.defeated, usedPotions, 0, new Dictionary<string, int>(), onGiveUpComplete);
            Connection.ConnectionManager.Instance.ClaimMissionResults(context);
        }
    }

    public void RestartGame()
    {
        gameResult = GameResult.starting;
        GameLoader.Instance.RestartGame();
    }

    /// <summary>
    /// Tutor pause also stops time, but in that case this returns false, so tutorial steps do not
    /// count as a pause for IsGameInProgress.
    /// </summary>
    public bool IsPaused()
    {
        return (Time.timeScale <= 0.0001) && !TutorPause;
    }

    private bool TutorPause = false;

    /// <summary>
    /// Sets the time scale to float.Epsilon rather than zero when pausing, and keeps time stopped
    /// while a tutor pause is active even if pause is false.
    /// </summary>
    public void SetPaused(bool pause)
    {
        Time.timeScale = (pause || TutorPause) ? float.Epsilon : 1.0f;
    }

    /// <summary>
    /// Stores the flag before calling SetPaused, because SetPaused reads TutorPause to decide the
    /// time scale.
    /// </summary>
    public void SetTutorPaused(bool pause)
    {
        TutorPause = pause;
        SetPaused(pause);
    }

    public void onEnemySpawned(BaseEnemyController spawnedEnemy)
    {
        AllEnemies.Add(spawnedEnemy);
    }
	
	/// <summary>
	/// The enemy's GameObject is destroyed before the finished check, so corpses are removed even
	/// after the game is over, but counters and room progress stop changing.
	/// </summary>
	public void onEnemyDied(BaseEnemyController enemy)
	{
        if (enemy != null && enemy.gameObject != null)
        { 
            Destroy(enemy.gameObject);
        }
        
        if (IsGameFinished)
		{
			return;
		}
		
		if (AllEnemies.Contains(enemy))
		{
			AllEnemies.Remove(enemy);
		}
        
        // Enemies flagged ExcludedFromRewards are removed but add nothing to kill counts, stats or
        // progress, though they can still finish the room below.
        if (enemy != null && enemy.ExcludedFromRewards == false)
        {
		    KilledEnemiesCount ++;
			TotalKilledEnemiesCount ++;
			
			// KillStats keys are lower-cased unit names, so names that differ only by case add up
			// under one entry.
			string name = enemy.GetComponent<BaseEnemyController>().UnitName.ToLower();
			
			if(KillStats.ContainsKey(name))
				KillStats[name]++;
			else
				KillStats[name] = 1;
	    	
	    	// Progress is the share of the current room's enemies killed: 3 kills out of 12 gives
	    	// 0.25. The counter resets per room, while the total keeps counting.
	    	float progress = Mathf.InverseLerp(0.0f, EnemySpawner.TotalEnemiesCount, KilledEnemiesCount);
	    	UI.HUD.SetGameProgress(CurrentRoomIndex, progress);
            
            if (GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Survival)
                UI.HUD.SetKillCounter(TotalKilledEnemiesCount);
		    
		    if(GameLoader.CurrentMissionInfo.GameType != MissionsDB.GameType.Survival)
		    {
				// Reward keys are compared with the total kill count across rooms, so an item
				// keyed 5 drops at the position of the fifth counted kill.
				foreach(var p in GameLoader.CurrentMissionData.RewardItems)
				{
                    if(p.Key == TotalKilledEnemiesCount)
					    UI.HUD.dropItemsContainer.Create(enemy.transform.position, p.Value.ItemId, p.Value.Rarity);
				}
		    }	
		}
		
		// When the room is clear and fully spawned, NextRoom is tried first; victory happens only
		// if it cannot move to another room with waves.
		if (AllEnemies.Count == 0 && EnemySpawner.IsAllEnemiesSpawned() && !NextRoom())
		{
			onVictory();
		}
		
	}
	
	/// <summary>
	/// Only the avatar's death ends the game, and only while in progress; any other hero is dropped
	/// from spawnedHenchmen but stays in AllHeroes.
	/// </summary>
	public void onHeroDied(BaseHeroController hero)
	{
		if (SpawnedPlayer == hero)
		{
			if (gameResult == GameResult.gameInProgress)
			{
                Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionPlayerDied", GameLoader.CurrentMissionData.MissionId);
                onDefeated();
			}
		}
        else
        {
            //NOTE: always will be only henchman
            foreach(var henchman in spawnedHenchmen.ToArray())
            {
                if (henchman == hero)
                    spawnedHenchmen.Remove(henchman);
            }
        }
	}

    /// <summary>
    /// Maps potion item ids to uses and goes into every claim; it is created by prepareGameRewards
    /// and cleared after a successful claim.
    /// </summary>
    Dictionary<string, int> usedPotions;
    /// <summary>
    /// A use is counted only when the potion has no charges left, so a potion that still has
    /// charges adds nothing.
    /// </summary>
    public void onUsedPotion(PotionItemData potionData)
    {
        if (potionData == null) return;
        if (potionData.ChargesCount == 0)
        {
            if (!usedPotions.ContainsKey(potionData.ItemId))
                usedPotions.Add(potionData.ItemId, 1);
            else
                usedPotions[potionData.ItemId]++;
        }
    }

    public int KilledEnemiesCount { get; private set; }
    public int TotalKilledEnemiesCount { get; private set; }
	public Dictionary<string, int> KillStats {get; private set;}
	
    /// <summary>
    /// Set by InitEnemySpawners and used by CleanupBeforeRestart to size the HUD progress bar.
    /// </summary>
    int TotalRoomsCount;



    public BaseHeroController SpawnedPlayer { get; private set; }
	
	public List<GameplayRoom> Rooms { get; private set; }
    
    // Use this for initialization
    void Awake()
    {
        // Rooms are gathered from GameLoader's children and sorted by RoomIndex, so
        // CurrentRoomIndex follows that order and not the hierarchy order.
        RevivesCount = 0;
        henchmanSpawner = GameObject.Find("HenchmanSpawner").GetComponent<PlayerSpawner>();

        Rooms = new List<GameplayRoom>(GameLoader.Instance.gameObject.GetComponentsInChildren<GameplayRoom>());
        Rooms.Sort((GameplayRoom x, GameplayRoom y) => { return x.RoomIndex.CompareTo(y.RoomIndex); });
		
		UI = GameObject.Find("UIRoot").GetComponent<GameplayUI>();

        Cutscene = GetComponent<CutsceneDirector>();
    }
    
    /// <summary>
    /// Counting stops at the first room without waves, so later rooms are not initialised: rooms
    /// with waves, waves, none, waves give a count of 2.
    /// </summary>
    public void InitEnemySpawners()
    {
        TotalRoomsCount = 0;
        foreach (var room in Rooms)
        {
            room.InitializeWaves();
            if (!room.HasWaves)
                break;
            TotalRoomsCount++;
        }
    }

    // Called by GameLoader after all needed components(in GameLoader) are initialized, also called when game starting (no mater its new game or start after restart 
    public void OnGameStart()
    {
        // Cleanup runs first so that a restart destroys the previous avatar, henchman and enemies
        // before new ones are spawned.
        ReplayManager.StartRecordingContent();

        CleanupBeforeRestart();

        UI.HUD.SetupAutoBattleButton(PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(GameLoader.CurrentMissionInfo.MissionId));

        if (playerSpawner)
        {
            SpawnedPlayer = playerSpawner.SpawnPlayer(PlayerInfo.ActiveHero);
            SpawnedPlayer.SetIsPlayerAvatar(true);
            UI.HUD.Reset();
            UI.HUD.AttachPlayer(SpawnedPlayer);
            AllHeroes.Add(SpawnedPlayer);
            

            SpawnedPlayer.SetAIMode(UI.HUD.SelectedAIMode);
        }

        if (UI.startPopup.Henchman != null)
        {
            // The henchman is always AI controlled and not the avatar, and gets a
            // HenchmanDebuffStatus as soon as it spawns.
            spawnedHenchmen = new List<BaseHeroController>();
            
            var henchmanModel = henchmanSpawner.SpawnPlayer(UI.startPopup.Henchman.stats);
            henchmanModel.SetIsPlayerAvatar(false);
            henchmanModel.SetAIMode(true);
            henchmanModel.StatusesContainer.AttachStatus(new HenchmanDebuffStatus());
            spawnedHenchmen.Add(henchmanModel);
            AllHeroes.Add(henchmanModel);
        }
        
        // The gamepad stays off until StartGame finishes the countdown; on the first-start
        // tutorial path this method does not turn it back on.
        UI.HUD.Gamepad.Disable = true;

        StartCoroutine(StartGame());
	}

    /// <summary>
    /// Advancing the index comes first; if the new room has no waves, the method returns false but
    /// the index stays on that room. On success the room is prepared and the room kill counter and
    /// its progress bar reset to zero.
    /// </summary>
    private bool NextRoom()
    {
        if (CurrentRoomIndex < Rooms.Count - 1)
        {
            ++CurrentRoomIndex;
        }
        else
        {
            return false;
        }
		
		if(EnemySpawner.WavesCounts == 0)
		{
			return false;
		}

        CurrentRoom.Prepare();

        KilledEnemiesCount = 0;
        UI.HUD.SetGameProgress(CurrentRoomIndex, 0);

        return true;
    }

    public void ActivateNewRoom()
    {
        StartCoroutine(ActivateRoom());
    }

    /// <summary>
    /// Activates the room, lets the cutscene play in step with this coroutine, then restarts the
    /// room's waves.
    /// </summary>
    IEnumerator ActivateRoom()
    {
        CurrentRoom.Activate();

        if (Cutscene)
        {
            IEnumerator enumer = Cutscene.PlayActivateRoom();
            while (enumer.MoveNext()) yield return enumer.Current;
        }

        EnemySpawner.RestartWaves(false);
        
    }

    /// <summary>
    /// Attaches one status per scroll type that PlayersBoostStatus can create, then calls
    /// SetMaxHealth once after all of them are attached; a null or empty set changes nothing.
    /// </summary>
    public void ApplyPlayersBoosts(HashSet<ScrollType> boosts)
    {
        if (boosts != null && boosts.Count > 0)
        {
            foreach (var type in boosts)
            {
                var playerBoost = PlayersBoostStatus.Create(SpawnedPlayer, type);
                if (playerBoost != null)
                    SpawnedPlayer.StatusesContainer.AttachStatus(playerBoost);

            }
            SpawnedPlayer.SetMaxHealth();
        }
    }
  
    /// <summary>
    /// The order is music, the prepare cutscene, then the camera moving to the avatar; a tutorial
    /// or countdown comes next, and the game is unpaused and marked in progress only at the end.
    /// </summary>
    IEnumerator StartGame()
    {
        AudioManager.Instance.PlayMusic();

        if (Cutscene)
        {
            IEnumerator enumer = Cutscene.PlayPrepareGame();
            while (enumer.MoveNext()) yield return enumer.Current;
        }

        SceneCameraController sceneCamera = SceneCameraController.Instance;
        sceneCamera.SetTarget(SpawnedPlayer);

        // The camera counts as settled when its squared speed stays below 0.1 after three more
        // frames; otherwise the loop waits one frame and checks again, until IsMove turns false.
        while(sceneCamera.IsMove == true)
        {
            if ( sceneCamera.GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.1f )
            {
                yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame();
                if ( sceneCamera.GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.1f ) { break; }
            }

            yield return new WaitForEndOfFrame();
        }
        bool tutorialStarted = false;
        if (TutorialManager.GamePlay.CheckNeedTutorial(GameTutorial.FirstStart))
        {
            if (TutorialManager.GamePlay.Play(GameTutorial.FirstStart))
                tutorialStarted = true;
        }

        // The first-start tutorial shows the HUD without the auto-battle button and skips the
        // countdown and the before-start cutscene.
        if(tutorialStarted)
        {
            GameLoader.Game.UI.HUD.SetHudVisibility(true);
            GameLoader.Game.UI.HUD.SetAutoBattleButtonVisibility(false);

            EnemySpawner.RestartWaves(true);
        }
        else
        {
            if (Cutscene)
            {
                IEnumerator enumer2 = Cutscene.PlayBeforeGameStart();
                while(enumer2.MoveNext()) yield return enumer2.Current;
            }

            //Execute Countdown animation
            OperationControl  operation = OperationsManager.GetNew();
            EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.MissionCountdown, Vector3.zero, new AnimatorEffect.AnimatorEffectParametrs(operation));

            // Waits on the operation handed to the effect, which reports when the countdown
            // animation has finished.
            while(!operation.Finished)
                yield return 0;

            GameLoader.Game.UI.HUD.SetHudVisibility(true);

            UI.HUD.Reset();
            UI.HUD.AttachPlayer(SpawnedPlayer);
            UI.HUD.Gamepad.Disable = false;

            // At most one of these two tutorials starts, with the special-ability one first, and
            // whether it started is passed on to RestartWaves.
            if (TutorialManager.GamePlay.CheckNeedTutorial(GameTutorial.SpecialAbility))
            {
                if (TutorialManager.GamePlay.Play(GameTutorial.SpecialAbility))
                    tutorialStarted = true;
            }
            else if (TutorialManager.GamePlay.CheckNeedTutorial(GameTutorial.AutoBattle))
            {
                if (TutorialManager.GamePlay.Play(GameTutorial.AutoBattle))
                    tutorialStarted = true;
            }

            EnemySpawner.RestartWaves(tutorialStarted);
        }

        prepareGameRewards();

        int timeLimit = GameLoader.CurrentMissionInfo.TimeLimit;
        // Zero or negative limits become -1, which keeps the countdown in Update switched off.
        gameTimerSeconds = timeLimit > 0 ? timeLimit : -1;
        SetPaused(false);
        gameResult = GameResult.gameInProgress;

        
        Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionStart", GameLoader.CurrentMissionData.MissionId);
       

        if (GameLoader.IsMissionAccomplishedBeforeStart == false)
        {
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionFirstTimeStart", GameLoader.CurrentMissionData.MissionId);
        }
    }

	/// <summary>
	/// The IsGameInProgress guard lets only the first ending take effect, so a timeout after a win
	/// or a second death is ignored.
	/// </summary>
	private void onDefeated()
	{
        if (IsGameInProgress) 
        {
            gameResult = GameResult.defeated;
			
			EnemySpawner.StopSpawn();
			
            StartCoroutine(StartDefeated());
		}
	}
	
	/// <summary>
	/// The claim is sent only after the defeat effect's operation reports that it has finished.
	/// </summary>
	private IEnumerator StartDefeated()
	{
        GameLoader.Game.UI.HUD.SetHudVisibility(true);

        OperationControl operation = OperationsManager.GetNew();
        EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.MissionDefeat, Vector3.zero, new AnimatorEffect.AnimatorEffectParametrs(operation));
        while(!operation.Finished)
            yield return 0;

        claimGameResult();
	}
	
	private void onVictory()
    {
        if (IsGameInProgress) 
        {
            gameResult = GameResult.victory;

            EnemySpawner.StopSpawn();
			
            StartCoroutine(StartVictory());
		}
	}
	
	/// <summary>
	/// After the win cutscene and effect, spawning is stopped again and each living enemy gets
	/// onDie before the result is claimed.
	/// </summary>
	private IEnumerator StartVictory()
	{
        GameLoader.Game.UI.HUD.SetHudVisibility(true);

        if (Cutscene)
        {
            IEnumerator enumer = Cutscene.PlayGameWin();
            while (enumer.MoveNext()) yield return enumer.Current;
        }

        SpawnedPlayer.Victory();

        OperationControl operation = OperationsManager.GetNew();
        EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.MissionVictory, Vector3.zero, new AnimatorEffect.AnimatorEffectParametrs(operation));
        while(!operation.Finished)
            yield return 0;

        EnemySpawner.StopSpawn();
        foreach (var enemy in AllEnemies)
        {
            if (enemy)
            {
                enemy.onDie();
            }
        }
       

        claimGameResult();
	}
	
	/// <summary>
	/// Sends the current gameResult with kills, kill stats and potions. Dungeon missions also send
	/// the dungeon id, game guid and room index; Classic and Survival use the mission claim.
	/// </summary>
	private void claimGameResult()
	{
        SetMissionIDAndResult();

        if (GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Dungeon)
        {
            var context = new Connection.ClaimDungeonRoomResultsContext(onDungeonRoomsRewardsClaimed,
                                                                        GameLoader.CurrentDungeonData.DungeonId,
                                                                        GameLoader.CurrentDungeonData.DungeonGameGuid,
                                                                        GameLoader.CurrentMissionData.GameGuid,
                                                                        GameLoader.CurrentDungeonData.CurrentRoomIdx,
                                                                        gameResult,
                                                                        usedPotions,
                                                                        TotalKilledEnemiesCount,
                                                                        KillStats);

            Connection.ConnectionManager.Instance.ClaimDungeonRoomResults(context);
        }
        else //Classic and Survival
        {
            var context = new Connection.ClaimMissionRewardsContext(GameLoader.CurrentMissionData.GameGuid,
                                                                    GameLoader.CurrentMissionData.MissionId, 
                                                                    gameResult,
                                                                    usedPotions,
                                                                    TotalKilledEnemiesCount,
                                                                    KillStats,
                                                                    onMissionRewardsClaimed);

            Connection.ConnectionManager.Instance.ClaimMissionResults(context);
        }
    }

    /// <summary>
    /// Not yet accomplished: a win gives WinStatus, a defeat LoseStatus and anything else
    /// GiveUpStatus. Already accomplished always gives RepeatStatus, whatever the result.
    /// </summary>
    private void SetMissionIDAndResult()
    {
        TierMapPanel.LastMissionId = GameLoader.CurrentMissionData.MissionId;

        if (!PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(GameLoader.CurrentMissionData.MissionId))
        {
            if (gameResult == GameResult.victory)
            {
                TierMapPanel.LastMissionStatus = WinStatus;
            }
            else if (gameResult == GameResult.defeated)
            {
                TierMapPanel.LastMissionStatus = LoseStatus;
            }
            else
            {
                TierMapPanel.LastMissionStatus = GiveUpStatus;
            }
        }
        else
        {
            TierMapPanel.LastMissionStatus = RepeatStatus;
        }
    }

    /// <summary>
    /// A ClientNotSync error sends the give-up claim again; any other error is logged and the level
    /// ends anyway.
    /// </summary>
    void onGiveUpComplete(Connection.ConnectionHandlerContext context)
    {
        if (context.Success)
        {
            GameLoader.EndLevel();
        }
        else if (context.ErrorCode == Connection.ErrorCode.ClientNotSync)
        {
            claimGiveUp();
        }
        else
        {
            Debug.LogError("Failed to execute GiveUp, server returned error: '" + context.ErrorCode + "'");
            GameLoader.EndLevel();
            return;
        }
    }

    /// <summary>
    /// On success, updates GameLoader's dungeon state with the finished and collapsed flags and the
    /// next mission, then shows the popup with the rewards.
    /// </summary>
    void onDungeonRoomsRewardsClaimed(Connection.ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            ProcessClaimGameResultsError(context);
            return;
        }

        gameOverClaimed = true;

        Connection.ClaimDungeonRoomResultsContext dungeonRoomsResult = context as Connection.ClaimDungeonRoomResultsContext;
        GameLoader.UpdateDungeonData(dungeonRoomsResult.IsDungeonFinished, dungeonRoomsResult.IsDungeonCollapsed, dungeonRoomsResult.DungeonData, dungeonRoomsResult.NextMissionData);
        UI.gameoverPopup.ShowPopup(gameResult, dungeonRoomsResult.Rewards);
        usedPotions = new Dictionary<string, int>();
    }

    /// <summary>
    /// Keeps the game guid the server returns, so later claims for this mission send it; kill stats
    /// are cleared only after a win.
    /// </summary>
    void onMissionRewardsClaimed(Connection.ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            ProcessClaimGameResultsError(context);
            return;
        }
        gameOverClaimed = true;

        Connection.ClaimMissionRewardsContext claimMissionRewardsResult = context as Connection.ClaimMissionRewardsContext;
        UI.gameoverPopup.ShowPopup(gameResult, claimMissionRewardsResult.Rewards);
        GameLoader.CurrentMissionData.GameGuid = claimMissionRewardsResult.GameGuid;
        usedPotions = new Dictionary<string, int>();

        if (gameResult == GameResult.victory)
            KillStats = new Dictionary<string, int>();



        if (gameResult == GameResult.victory && GameLoader.IsMissionAccomplishedBeforeStart == false)
        {
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionFirstTimeWin", claimMissionRewardsResult.MissionId);
        }
    }

    /// <summary>
    /// ClientNotSync sends the claim again at once; other errors show a popup whose retry sends the
    /// claim again and whose cancel ends the level.
    /// </summary>
    void ProcessClaimGameResultsError(Connection.ConnectionHandlerContext context)
    {
        if (context.ErrorCode == Connection.ErrorCode.ClientNotSync)
        {
            claimGameResult();
        }
        else
        {
            Debug.LogError("Failed to claim mission rewards, server returned error: '" + context.ErrorCode + "'");
            
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
                                                               CymeVik.Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_HEADER"),
                                                               CymeVik.Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"),
                                                               CymeVik.Localization.LocalizedString("UI_BTN_RETRY"),
                                                               CymeVik.Localization.LocalizedString("UI_BTN_CANCEL"),
                                                               (bool retry) => { if (retry) claimGameResult(); else GameLoader.EndLevel(); } ));
        }
    }
	
    
	
	/// <summary>
	/// Resets room, result, timer display, camera, counters and kill stats, and destroys every
	/// enemy, henchman and the avatar, so OnGameStart can spawn a fresh set.
	/// </summary>
	public void CleanupBeforeRestart()
	{
		CurrentRoomIndex = 0;
        gameOverClaimed = false;
        gameResult = GameResult.starting;

        int timeLimit = GameLoader.CurrentMissionInfo.TimeLimit;
        UI.HUD.SetGameTimer(timeLimit > 0 ? timeLimit : -1);

        SceneCameraController.Instance.Restart();
        SceneCameraController.Instance.ResetTarget();

        foreach (var enemy in AllEnemies)
        {
            if (enemy && enemy.gameObject)
            {
                enemy.onDie();
                Destroy(enemy.gameObject);
            }
        }
        AllEnemies.Clear();

        if (spawnedHenchmen != null)
        {
            foreach (var henchman in spawnedHenchmen)
            {
                henchman.onDie();
                // This destroys the henchman GameObject, like the enemy and player cleanup.
                Destroy(henchman.gameObject);

                AllHeroes.Remove(henchman);
            }
            spawnedHenchmen = new List<BaseHeroController>();
        }

        if (SpawnedPlayer)
        {
            SpawnedPlayer.StatusesContainer.ClearAllStatuses();

            Destroy(SpawnedPlayer.gameObject);
            AllHeroes.Remove(SpawnedPlayer);
            SpawnedPlayer = null;
        }

        UI.HUD.InitGameProgress(TotalRoomsCount);
        UI.HUD.SetKillCounter(0);

        KilledEnemiesCount = 0;
        TotalKilledEnemiesCount = 0;
        KillStats = new Dictionary<string, int>();

        if (Cutscene)
        {
            Cutscene.CleanupBeforeRestart();
        }
    }

    /// <summary>
    /// Loads sceneToLoad plus the resolution suffix asynchronously from Resources and places the
    /// instance at this object's origin; a missing prefab only logs an error.
    /// </summary>
    IEnumerator loadSceneGraphics()
    {
        if (!string.IsNullOrEmpty(sceneToLoad))
        {
            string scenePrefabPath = sceneToLoad + Utility.ResolutionSuffix;
            var prefabRequest = Resources.LoadAsync<GameObject>(scenePrefabPath);
            while(!prefabRequest.isDone) yield return prefabRequest;

            var scenePrefab = prefabRequest.asset as GameObject;
            if (null == scenePrefab)
            {
                Debug.LogError("Failed to load scene prefab " + scenePrefabPath);
                yield break;
            }

            var sceneObject = Instantiate(scenePrefab) as GameObject;
            if (null == sceneObject)
            {
                Debug.LogError("Failed to instantiate scene prefab " + scenePrefabPath);
                yield break;
            }

            sceneObject.transform.parent = transform;
            sceneObject.transform.localPosition = Vector3.zero;
        }
        else
        {
            Debug.LogWarning("No scene to load defined!");
        }
    }

    /// <summary>
    /// Borders without a Collider2D are logged and skipped rather than added as null.
    /// </summary>
    void findSceneBorders()
    {
        sceneBoundsColliders = new List<Collider2D>();

        var sceneBorders = FindObjectsOfType<SceneBorderCollider>();
        foreach (var border in sceneBorders)
        {
            if (!border.GetComponent<Collider2D>())
            {
                Debug.LogError(string.Format("SceneBorderCollider {0} has no Collider2D component!", border.gameObject.name));
                continue;
            }

            sceneBoundsColliders.Add(border.GetComponent<Collider2D>());
        }
    }

    void prepareGameRewards()
    {
        usedPotions = new Dictionary<string, int>();
    }

    /// <summary>
    /// Runs as a coroutine so the scene graphics finish loading before the borders are searched;
    /// IsSceneLoaderDone is set only at the end.
    /// </summary>
    IEnumerator Start()
    {
        IEnumerator enumer = loadSceneGraphics();
        while(enumer.MoveNext()) yield return enumer.Current;

        findSceneBorders();

        // Campaign and Dungeon missions show room progress; every other game type shows counters
        // instead.
        if (GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Campaign || GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Dungeon)
        {
            UI.HUD.ShowGameProgress();
        }
        else
        {
            UI.HUD.ShowGameCounters();
        }

        GameLoader.Game.UI.HUD.SetHudVisibility(false);
        SceneLoader.IsSceneLoaderDone = true;
    }
	
	CutsceneDirector Cutscene;


    // Update is called once per frame
    void Update()
    {
        // Timeout
        if (!IsGameFinished && gameTimerSeconds > 0)
        {
            // The display rounds up, so 2.4 seconds left shows 3; reaching zero ends a Survival
            // mission as a win and any other type as a defeat.
            gameTimerSeconds = Mathf.Max(0, gameTimerSeconds - Time.deltaTime);
            UI.HUD.SetGameTimer(Mathf.CeilToInt(gameTimerSeconds));
            if (gameTimerSeconds <= 0.001f)
            {
                if(GameLoader.CurrentMissionInfo.GameType == MissionsDB.GameType.Survival)
                    onVictory();
                else
                {
                    Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionTimeIsOver", GameLoader.CurrentMissionData.MissionId);
                    onDefeated();
                  
                    // Killing the avatar after onDefeated has already set the result means
                    // onHeroDied finds the game no longer in progress and does not report defeat
                    // twice.
                    if(SpawnedPlayer)
                        SpawnedPlayer.onDie();
                }
            }
        }
    }

    /// <summary>
    /// Only when the app goes into the background during play is the event logged and the pause
    /// popup shown.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if ( pauseStatus && gameResult == GameResult.gameInProgress)
        {
            Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionPauseInBackground", GameLoader.CurrentMissionData.MissionId);
            UI.pausePopup.Show();
        }
    }

    /// <summary>
    /// Sets the result back to starting so no ending can fire while the avatar revives, and lets a
    /// later claim be sent again; OnHeroRevived puts it back in progress.
    /// </summary>
    public void Revive()
    {
        ++RevivesCount;

        gameResult = GameResult.starting;
        UI.gameoverPopup.HidePopup();
        gameOverClaimed = false;

        GameLoader.Game.UI.HUD.SetHudVisibility(false);
        SpawnedPlayer.Revive();
    }

    /// <summary>
    /// Resumes enemy spawning that was stopped when the game ended, and shows the HUD that Revive
    /// hid.
    /// </summary>
    public void OnHeroRevived()
    {
        gameResult = GameResult.gameInProgress;
        
        EnemySpawner.ResumeSpawn();
        GameLoader.Game.UI.HUD.SetHudVisibility(true);
    }
}
