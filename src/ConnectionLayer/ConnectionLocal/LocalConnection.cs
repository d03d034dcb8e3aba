/*
 * Serves every connection request on the device. Most request methods wrap the context in a new
 * handler and pass it to StartHandler, which admits one handler at a time through the Handler
 * field. The handler's coroutine waits out EmulateConnectionLatency, edits PlayerInfo in memory
 * and calls SavePlayerLocal, which stores the whole player as JSON in PlayerPrefs next to a format
 * version. LoadPlayerLocal reads that data back at login and starts a fresh player when the
 * version or the JSON does not match. Logout and UsePromocode answer at once, without a handler or
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Connection;
using static GameLoader;
using Spine;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ConnectionLayer.ConnectionLocal
{
    public class LocalConnection : ConnectionManager
    {
        public const int BuyInventorySlotsCost = 1;
        public const int BuyInventorySlotsCount = 8;

        /// <summary>
        /// PlayerPrefs key holding the serialized player JSON; SavePlayerLocal writes it and
        /// tryLoadPlayer reads it.
        /// </summary>
        private const string prefsSerializedPlayerInfoKey = "player";
        /// <summary>
        /// PlayerPrefs key holding the format version. SavePlayerLocal always writes 14 and
        /// tryLoadPlayer accepts only 14, so changing one of these literals without the others
        /// makes every load fail and resets progress.
        /// </summary>
        private const string prefsJsonVersionValueString = "JsonVersion";

        /// <summary>
        /// Set by StartMissionHandler when a mission starts and copied into that request's context.
        /// It is overwritten even when building the mission data fails, and is then null.
        /// </summary>
        public static StartMissionData CurrentMissionData;
        public static StartDungeonData CurrentDungeonData;
        public static LastDisassemblySack LastDisassemblySacks;

        /// <summary>
        /// The one handler currently running, or null. StartHandler fills it and OnHandlerFinished
        /// clears it, which keeps requests from overlapping.
        /// </summary>
        private CoroutineHandlerBase Handler;
        /// <summary>
        /// Delay in seconds used by EmulateConnectionLatency when no positive delay is passed.
        /// </summary>
        public float EmulateLatencyDelay = 0.3f;

        /// <summary>
        /// Needs ConnectionManager.Instance to be a LocalConnection, because the wait runs as a
        /// coroutine on that component; with any other manager the 'as' cast yields null and the
        /// call throws. Handlers yield the returned Coroutine, so they resume only after the wait
        /// ends.
        /// </summary>
        public static Coroutine EmulateConnectionLatency(float delay = -1f)
        {
            var localConn = ConnectionManager.Instance as LocalConnection;
            // A delay of zero or below, including the default -1, falls back to
            // EmulateLatencyDelay. With the default field value, passing 0 waits 0.3 seconds,
            // while passing 1.5 waits 1.5 seconds.
            return localConn.StartCoroutine(localConn.WaitForRealSeconds(delay > 0 ? delay : localConn.EmulateLatencyDelay));
        }

        public static void SavePlayerLocal()
        {
            // The whole player is serialized on each call, so every save rewrites all progress,
            // not just the part that changed.
            var playerObj = PlayerInfo.Instance.Serialize();
            string playerJson = Json.Serialize(playerObj);

            PlayerPrefs.SetString(prefsSerializedPlayerInfoKey, playerJson);
            PlayerPrefs.SetInt(prefsJsonVersionValueString, 14);
            // PlayerPrefs.Save writes the values to disk now instead of on application quit, so
            // progress outlives a crash after the request.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A successful load leaves the restored player in place and does nothing more. Any failure
        /// in tryLoadPlayer replaces progress with a new player. That player is saved at once, so
        /// the next load finds a matching version.
        /// </summary>
        public static void LoadPlayerLocal()
        {
            if (!tryLoadPlayer())
            {
                Debug.LogWarning("Player progress will be reset");
                PlayerInfo.HACK_CreateNewPlayer();
                // Unity's integer Random.Range excludes its upper bound, so the suffix is a number
                // from 10000 to 99998.
                PlayerInfo.Instance.HACK_SetPlayerName("Local#" + UnityEngine.Random.Range(10000, 99999));
                SavePlayerLocal();
                // Raised only on the reset path, after saving, so listeners see the new player's
                // resources.
                PlayerInfo.OnResourcesChanged();
                return;
            }
        }
        
        /// <summary>
        /// Tries to load the Player from PlayerPrefs JSON
        /// </summary>
        /// <returns>'true' if succeeded</returns>
        private static bool tryLoadPlayer()
        {
            // A missing version reads as -1. A first launch with no save therefore fails this
            // check too and takes the reset path.
            int actualJsonVersion = PlayerPrefs.GetInt(prefsJsonVersionValueString, -1);
            if (actualJsonVersion != 14)
            {
                Debug.LogWarning("Json format was changed (old=" + actualJsonVersion + ". new =" + 14 + ")!");
                return false;
            }
            string playerJson = PlayerPrefs.GetString(prefsSerializedPlayerInfoKey);

            // Valid JSON whose top level is not an object casts to null here and is treated like
            // unparsable text.
            var serializedData = Json.Deserialize(new StringReader(playerJson)) as Dictionary<string, object>;
            if (serializedData == null)
            {
                Debug.LogError("Failed to parse player's JSON!");
                return false;
            }

            // A fresh player is created first and then filled from the dictionary. The bool from
            // Deserialize becomes the result of the whole load.
            PlayerInfo.HACK_CreateNewPlayer();
            bool ok = PlayerInfo.Instance.Deserialize(serializedData);
            if (!ok)
            {
                Debug.LogError("Failed to deserialize player from JSON!");
            }

            return ok;
        }

        /// <summary>
        /// Time.realtimeSinceStartup ignores Time.timeScale, so the wait lasts the same wall-clock
        /// time even at a time scale of 0. The loop checks once per frame, so the wait ends on the
        /// first frame past the deadline.
        /// </summary>
        private IEnumerator WaitForRealSeconds(float seconds)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + seconds)
            {
                yield return null;
            }
        }

        public override DateTime GetServerTime()
        {
            // Server time is the device's current UTC clock.
            return DateTime.UtcNow;
        }

        public override string GetPlayerId()
        {
            return "Local";
        }

        public override bool IsConnected()
        {
            // Counts as connected whenever a player is loaded in memory.
            return PlayerInfo.Instance != null;
        }

        public override bool IsProductionServer()
        {
            return false;
        }

        public override string GetServerVersionString()
        {
            return "l1.0.1";
        }

        /// <summary>
        /// If the finished handler is not the one recorded, Handler is left untouched and only an
        /// error is logged. The base class is notified in either case.
        /// </summary>
        public override void OnHandlerFinished(CoroutineHandlerBase handler)
        {
            if (Handler != handler)
            {
                Debug.LogError("WTF??!!");
            }
            else
            {
                Handler = null;
            }
            base.OnHandlerFinished(handler);
        }
        
        /// <summary>
        /// Only one request runs at a time. A request arriving while another runs is not queued: it
        /// fails with InternalError and its callback is called before StartHandler returns, while
        /// the running handler carries on.
        /// </summary>
        private void StartHandler<T>(CoroutineHandler<T> newHandler, T ctx) where T : ConnectionHandlerContext
        {
            if (Handler != null)
            {
                Debug.LogError("Can't start LC handler '" + newHandler.GetType().Name + "': another handler named '" + Handler.GetType().Name + "' is already started!");
                ctx.ErrorCode = ErrorCode.InternalError;
                if (ctx.OnFinishedHandler != null) ctx.OnFinishedHandler(ctx);
                return;
            }
            // Handler is recorded before the coroutine starts, so any request issued while this
            // handler runs is rejected, including one issued from the handler itself.
            Handler = newHandler;
            newHandler.StartCoroutineHandler(this, ctx);
        }

        /// <summary>
        /// All login and registration entry points run the same LoginHandler, which ignores the
        /// credentials in the context and loads the local save.
        /// </summary>
        public override void AutoLogin(AutoLoginContext context)
        {
            StartHandler(new LoginHandler(), context);
        }

        public override void RegisterGuest(RegisterGuestContext context) {
            StartHandler(new LoginHandler(), context);
        }

        public override void LoginEmail(LoginEmailContext context) {
            StartHandler(new LoginHandler(), context);
        }

        public override void RegisterEmail(LoginEmailContext context) {
            StartHandler(new LoginHandler(), context);
        }

        public override void LoginFacebook(LoginFacebookContext context) {
            StartHandler(new LoginHandler(), context);
        }

        /// <summary>
        /// Logout runs synchronously without a handler or delay. It never occupies the Handler slot
        /// and can complete while another request is still running.
        /// </summary>
        public override void Logout(ConnectionHandlerContext context)
        {
            PlayerInfo.HACK_Unload();
            context.Success = true;
            if (context.OnFinishedHandler != null) context.OnFinishedHandler(context);
        }

        public override void CreateHero(CreateHeroContext context)
        {
            StartHandler(new CreateHeroHandler(), context);
        }

        public override void SetActiveHero(SetActiveHeroContext context)
        {
            StartHandler(new SetActiveHeroHandler(), context);
        }

        public override void RemoveHero(RemoveHeroContext context)
        {
            StartHandler(new RemoveHeroHandler(), context);
        }

        public override void CheckHeroName(CheckHeroNameContext context)
        {
            StartHandler(new CheckHeroNameHandler(), context);
        }

        public override void SetTutorialPassed(SetTutorialPassedContext context)
        {
            StartHandler(new SetTutorialPassedHandler(), context);
        }

        /// <summary>
        /// Promo codes fail at once with InternalError. OnFinishedHandler must be set here, since
        /// it is called without a null check.
        /// </summary>
        public override void UsePromocode(UsePromocodeContext context)
        {
            context.Success = false;
            context.ErrorCode = ErrorCode.InternalError;
            context.OnFinishedHandler(context);
        }

        public override void BuyInventorySlots(ConnectionHandlerContext context)
        {
            StartHandler(new BuyInventorySlotsHandler(), context);
        }

        public override void BuyItem(BuyItemContext context)
        {
            StartHandler(new BuyItemHandler(), context);
        }

        public override void BuyBoosts(BuyBoostsContext context)
        {
            StartHandler(new BuyBoostsHandler(), context);
        }

        public override void Revive(ConnectionHandlerContext context)
        {
        }

        public override void CheatBuyItem(BuyItemContext context)
        {
            // CheatBuyItemHandler adds the shop item's rewards without charging; BuyItem goes
            // through BuyItemHandler instead.
            StartHandler(new CheatBuyItemHandler(), context);
        }

        public override void PurchaseGooglePlay(PurchaseGooglePlayContext context)
        {
            StartHandler(new PurchaseGooglePlayHandler(), context);
        }

        public override void PurchaseAmazon(PurchaseAmazonContext context)
        {
            StartHandler(new PurchaseAmazonHandler(), context);
        }

        public override void PurchaseAppStore(PurchaseAppStoreContext context)
        {
            StartHandler(new PurchaseAppStoreHandler(), context);
        }

        public override void SellItem(SellItemContext context)
        {
            StartHandler(new SellItemHandler(), context);
        }

        public override void EquipItem(EquipItemContext context)
        {
            StartHandler(new EquipItemHandler(), context);
        }

        public override void UnequipItem(UnequipItemContext context)
        {
            StartHandler(new UnequipItemHandler(), context);
        }

        public override void EquipPotion(EquipPotionContext context)
        {
            StartHandler(new EquipPotionHandler(), context);
        }

        public override void UpgradeItem(UpgradeItemContext context)
        {
            StartHandler(new UpgradeItemHandler(), context);
        }

        public override void DisassembleItem(DisassembleItemContext context)
        {
            StartHandler(new DisassembleItemHandler(), context);
        }

        public override void DissassembleItemExtraSuck(DissassembleItemExtraSuckContext context)
        {
            StartHandler(new DissassembleItemExtraSuckHandler(), context);
        }

        public override void MergeResources(MergeResourcesContext context)
        {
            StartHandler(new MergeResourcesHandler(), context);
        }

        public override void InheritItems(InheritItemsContext context)
        {
        }

        public override void OpenChest(OpenChestContext context)
        {
            StartHandler(new OpenChestHandler(), context);
        }

        public override void StartMission(StartMissionContext context)
        {
            StartHandler(new StartMissionHandler(), context);
        }

        public override void ClaimMissionResults(ClaimMissionRewardsContext context)
        {
            StartHandler(new ClaimMissionRewardsHandler(), context);
        }

        public override void ClaimUnityAdsReward(ClaimUnityAdsRewardContext context)
        {
            StartHandler(new ClaimUnityAdsRewardHandler(), context);
        }
        
        public override void ClaimChartBoostReward(ClaimChartBoostRewardContext context)
        {
            StartHandler(new ClaimChartBoostRewardHandler(), context);
        }

        public override void FinishQuest(FinishQuestContext context)
        {
            StartHandler(new FinishQuestHandler(), context);
        }

        public override void ResetDungeon(ResetDungeonContext context)
        {
            StartHandler(new ResetDungeonHandler(), context);
        }

        public override void UpgradeDungeon(DungeonOperationContext context)
        {
            StartHandler(new UpgradeDungeonHandler(), context);
        }

        public override void FinishUpgradingDungeon(DungeonOperationContext context)
        {
            StartHandler(new FinishUpgradingDungeonHandler(), context);
        }

        public override void StartDungeonBranch(StartDungeonBranchContext context)
        {
            StartHandler(new StartDungeonBranchHandler(), context);
        }

        public override void ClaimDungeonRoomResults(ClaimDungeonRoomResultsContext context)
        {
            StartHandler(new ClaimDungeonRoomResultsHandler(), context);
        }

        public override void UpgradeTalant(UpgradeTalantContext context)
        {
            StartHandler(new UpgradeTalantHandler(), context);
        }

        public override void FinishUpgradingTalant(FinishUpgradingTalantContext context)
        {
            StartHandler(new FinishUpgradingTalantHandler(), context);
        }

        public override void RefreshUpgradingTalant(ConnectionHandlerContext context)
        {
            StartHandler(new RefreshUpgradingTalantHandler(), context);
        }

        public override void CheatAddGold(CheatAddGoldContext context)
        {
            StartHandler(new CheatAddGoldHandler(), context);
        }

        public override void CheatAddCristalls(CheatAddCrystalsContext context)
        {
            StartHandler(new CheatAddCristallsHandler(), context);
        }

        public override void CheatAddExperience(CheatAddExperienceContext context)
        {
            StartHandler(new CheatAddExperienceHandler(), context);
        }

        public override void BuyHeroSlot(BuyHeroSlotContext context)
        {
            StartHandler(new BuyHeroSlotHandler(), context);
        }

        public override void CheatQuest(CheatQuestContext context)
        {
            StartHandler(new CheatQuestHandler(), context);
        }

        public override void Friends(FriendsContext context)
        {
        }
     
        public override void RemoveFriend(RemoveFriendContext context)
        {
        }
       
        public override void RemoveManyFriends(RemoveManyFriendsContext context)
        {
        }
    
        public override void AddFriend(AddFriendContext context)
        {
        }
      
        public override void SendEnergy(SendEnergyContext context)
        {
        }
       
        public override void SendEnergyAll(SendEnergyAllContext context)
        {
        }

        public override void FriendStats(FriendStatsContext context)
        {
        }

        public override void FindFriends(FindFriendsContext context)
        {
        }
        
        public override void PlayerRename(PlayerRenameContext context)
        {
        }
      
        public override void HeroRename(HeroRenameContext context)
        {
        }

        public override void ClaimMail(ClaimMailContext context)
        {
        }
      
        public override void DeleteMail(DeleteMailContext context)
        {
        }

        public override void SetHeroIcon(SetHeroIconContext context)
        {
        }
        
        public override void ClaimDailyReward(ClaimDailyRewardContext context)
        {
        }  
      
        public override void GetMates(MatesContext context)
        {
        }
       
        public override void CheatResetDailyRewardsTimer(CheatResetDailyRewardsTimerContext context)
        {
        }
    }
}
