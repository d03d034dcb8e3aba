/*
 * Abstract Unity component that acts as the single entry point for server requests. Subclasses
 * implement the abstract operations, each taking a context from Connection. Awake registers the
 * first enabled instance as Instance, destroys any later duplicate root and keeps the root across
 * scene loads. Start runs OnStart, which reloads saved auth settings, folds three stored or rolled
 * test flags into the ABValues bitmask and bumps a session counter in PlayerPrefs. The loader
 * overlay is reference-counted: CoroutineHandler calls ShowLoader and HideLoader around every
 * request. Auth state lives in protected properties that the Set*, Clear and Reload methods change
 * and SaveAuthSettings persists.
 */
using System;
using UnityEngine;

namespace Connection
{
    public abstract class ConnectionManager : MonoBehaviour
    {
        #region types
        public enum Enviroment
        {
            Production = 0,
            Sandbox    = 1,
        }

        /// <summary>
        /// ClientFullVersion formats this as "1.0.37".
        /// </summary>
        public const int ClientVersion = 37;

        public static string ClientFullVersion
        {
            get { return string.Format("1.0.{0}", ClientVersion); }
        }

        /// <summary>
        /// Static and writable, so it is shared by all instances and starts as Production.
        /// </summary>
        public static Enviroment ClientEnvironment = Enviroment.Production;

        #endregion

        #region constants
        private const string PlayerPrefs_AutoCreateHeroABGroup = "AutoCreateHeroABGroup";
        private const string PlayerPrefs_SkipIntroABGroup = "SkipIntroABGroup";
        // Settings keys
        private const string SETTING_AUTH_TYPE_STRING = "auth_type";
        private const string SETTING_GUEST_ID_STRING = "guest_id";
        private const string SETTING_ACCOUNT_EMAIL_STRING = "account_email";
        private const string SETTING_ACCOUNT_PASSWORD_STRING = "account_password";
        private const string SETTING_SESSION_COUNTER = "session_counter";
        #endregion constants
        #region MonoBehaviour interface
        protected void Awake()
        {
            // Reset before the enabled and duplicate checks, so even a disabled or duplicate
            // component starts with no flags set.
            ABValues = 0;
            if (!enabled) return;

            // A second manager tears down its own ConnectionRoot and returns before claiming
            // Instance, so the first one stays registered.
            if (Instance != null)
            {
                Destroy(ConnectionRoot);
                return;
            }

            Instance = this;
            // Keeps the whole root, not only this component, alive across scene changes.
            DontDestroyOnLoad(ConnectionRoot);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Requires an Advertisements component on the same GameObject; this overwrites any
            // value assigned to the public field.
            Advertisements = GetComponent<Advertisements>();
            Advertisements.Init();

            FPSIndicator.InitializeVSync();
            FpsIndicatorRoot.SetActive(false);
        }

        protected void Start()
        {
            OnStart();
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a duplicate leaves the
            // live Instance intact.
            if (Instance != this) return;

            Instance = null;
        }

        #endregion

        #region static API

        public static ConnectionManager Instance
        {
            get; private set;
        }

        #endregion

        #region API

        /// <summary>
        /// Analytics hooks are empty here. The LogEvent calls in the roll methods therefore log
        /// nothing unless a subclass overrides them.
        /// </summary>
        public virtual void LogScreen(string screenName)
        {
        }

        public virtual void LogEvent(string category, string action, string label = "",
                                     long value                         = 0)
        {
        }

        public virtual void LogPurchase(string transactionId, string productId, string category,
                                        float price, long quantity, string currencyCode)
        {
        }

        /// <summary>
        /// Bitmask of ABGroups flags, built by SetABGroupValue during OnStart.
        /// </summary>
        public int ABValues
        {
            get; private set;
        }

        public void SetABGroupValue(ABGroups group, bool value)
        {
            // Sets or clears only the bits of group. Example: with ABValues 5 (DefaultControlMode
            // and SkipIntro), clearing SkipIntro gives 5 & ~4 = 1.
            ABValues = value
                           ? (ABValues | (int)group)
                           : (ABValues & (~(int)group));
        }

        public bool GetABGroupValue(ABGroups group)
        {
            // True when any bit of group is set in ABValues.
            return (ABValues & (int)group) == 0 ? false : true;
        }

        /// <summary>
        /// Despite the name, this does no random roll. A player without a saved mode gets
        /// Commandpad if the first tutorial is not yet passed and Static otherwise. That choice is
        /// saved and logged once, so later starts take the else branch.
        /// </summary>
        private void RollControlModeABValue()
        {
            // Internal roll value is used if settings value doesn't exists yet
            var savedMode = SettingsPopup.GetSavedControlMode();
            if (savedMode == GamepadController.ControllMode.None)
            {
                var isCommandpad = !Tutorial.TutorialManager.IsFistTutorialPassed();

                savedMode = isCommandpad
                    ? GamepadController.ControllMode.Commandpad
                    : GamepadController.ControllMode.Static;

                Debug.Log("CONTROL MODE SELECTED: " + savedMode);
                LogEvent("Login", "SelectControlModeABGroup", string.Empty, (int)savedMode);
                SettingsPopup.SaveControlMode(savedMode);
            }
            else
            {
                Debug.Log("CONTROL MODE ALREADY SAVED: " + savedMode);
            }

            // The flag is on only for Commandpad; Static or any other saved mode clears it.
            var groupValue  = savedMode == GamepadController.ControllMode.Commandpad
                ? true
                : false;

            SetABGroupValue(ABGroups.DefaultControlMode, groupValue);
        }

        private void RollAutoCreateHeroABValue()
        {
            // -1 means nothing has been stored yet.
            var autoCreateHeroValue = PlayerPrefs.GetInt(PlayerPrefs_AutoCreateHeroABGroup, -1);

            if (autoCreateHeroValue == -1)
            {
                autoCreateHeroValue = 0; // disable auto hero creation
                LogEvent("Login", "SelectAutoCreateHeroABGroup", string.Empty, autoCreateHeroValue);
                // Storing 0 means later starts skip this branch and never log again. The flag
                // stays off unless PlayerPrefs holds a nonzero value.
                PlayerPrefs.SetInt(PlayerPrefs_AutoCreateHeroABGroup, autoCreateHeroValue);
            }

            SetABGroupValue(ABGroups.AutoCreateHero, autoCreateHeroValue != 0 ? true : false);
        }

        private void RollSkipIntroABValue()
        {
            var skipIntroValue = PlayerPrefs.GetInt(PlayerPrefs_SkipIntroABGroup, -1);

            if (skipIntroValue == -1)
            {
                // Players past the first tutorial get 0 without saving it, so this check repeats
                // on each start until a value is stored.
                if (Tutorial.TutorialManager.IsFistTutorialPassed())
                {
                    skipIntroValue = 0; // disable skipping new guests for old clients
                }
                else
                {
                    // Random.value lies in [0,1]; values above 0.5 give 1, so each new player
                    // lands in either group with about even odds. The result is saved and logged
                    // once.
                    skipIntroValue = UnityEngine.Random.value > 0.5f
                            ? 1
                            : 0;

                    Debug.Log("SKIP INTRO AB VALUE: " + skipIntroValue);
                    LogEvent("Login", "SelectSkipIntroABGroup", string.Empty, skipIntroValue);
                    PlayerPrefs.SetInt(PlayerPrefs_SkipIntroABGroup, skipIntroValue);
                }
            }

            SetABGroupValue(ABGroups.SkipIntro, skipIntroValue != 0 ? true : false);
        }

        /// <summary>
        /// Each call must be matched by one HideLoader. Example: two shows and one hide leave the
        /// count at 1, so the loader stays visible.
        /// </summary>
        public void ShowLoader()
        {
            LoaderObject.SetActive(true);
            _showLoaderCount++;
        }

        public void HideLoader()
        {
            // An unmatched hide logs an error and leaves the count at 0; the loader is still
            // deactivated below.
            if (_showLoaderCount <= 0)
            {
                Debug.LogError("Hide connection loader error : not shown!");
            }
            else
            {
                _showLoaderCount--;
            }

            if (_showLoaderCount <= 0)
            {
                LoaderObject.SetActive(false);
            }
        }

        /// <summary>
        /// True while any ShowLoader call is unmatched, for example while a CoroutineHandler
        /// request runs.
        /// </summary>
        public bool IsInProgress { get { return _showLoaderCount > 0; } }

        public AuthType CurrentAuthType
        {
            get; private set;
        }

        #endregion

        #region consts

        /// <summary>
        /// Scene references set in the inspector. Awake and OnStart dereference FpsIndicatorRoot,
        /// ConnectionRoot, LoaderObject and LoaderMeshRenderer, and Awake replaces Advertisements
        /// with the component found on this GameObject.
        /// </summary>
        public GameObject FpsIndicatorRoot;
        public GameObject ConnectionRoot;
        public GameObject LoaderObject;
        public MeshRenderer LoaderMeshRenderer;
        public GameObject DevelopmentBuildIndicator;
        public Advertisements Advertisements;

        #endregion

        #region Abstract methods to implement by children

        public abstract DateTime GetServerTime();
        public abstract string GetPlayerId();
        public abstract bool IsConnected();
        public abstract bool IsProductionServer();
        public abstract string GetServerVersionString();

        public abstract void AutoLogin(AutoLoginContext context);
        public abstract void RegisterGuest(RegisterGuestContext context);
        public abstract void LoginEmail(LoginEmailContext context);
        /// <summary>
        /// Takes the same LoginEmailContext as LoginEmail; the method, not the context, tells login
        /// from registration.
        /// </summary>
        public abstract void RegisterEmail(LoginEmailContext context);
        public abstract void LoginFacebook(LoginFacebookContext context);

        public abstract void Logout(ConnectionHandlerContext context);
        public abstract void CreateHero(CreateHeroContext context);
        public abstract void SetActiveHero(SetActiveHeroContext context);
        public abstract void RemoveHero(RemoveHeroContext context);
        public abstract void CheckHeroName(CheckHeroNameContext context);
        public abstract void SetTutorialPassed(SetTutorialPassedContext context);
        public abstract void UsePromocode(UsePromocodeContext context);

        public abstract void BuyInventorySlots(ConnectionHandlerContext context);
        public abstract void BuyItem(BuyItemContext context);
        public abstract void PurchaseGooglePlay(PurchaseGooglePlayContext context);
        public abstract void PurchaseAmazon(PurchaseAmazonContext context);
        public abstract void PurchaseAppStore(PurchaseAppStoreContext context);
        public abstract void SellItem(SellItemContext context);

        public abstract void EquipItem(EquipItemContext context);
        public abstract void UnequipItem(UnequipItemContext context);
        public abstract void EquipPotion(EquipPotionContext context);

        public abstract void UpgradeItem(UpgradeItemContext context);
        public abstract void DisassembleItem(DisassembleItemContext context);
        public abstract void DissassembleItemExtraSuck(DissassembleItemExtraSuckContext context);
        public abstract void MergeResources(MergeResourcesContext context);
        public abstract void InheritItems(InheritItemsContext context);
        public abstract void OpenChest(OpenChestContext context);

        public abstract void StartMission(StartMissionContext context);
        public abstract void ClaimMissionResults(ClaimMissionRewardsContext context);
        public abstract void ClaimUnityAdsReward(ClaimUnityAdsRewardContext context);
        public abstract void ClaimChartBoostReward(ClaimChartBoostRewardContext context);
        public abstract void FinishQuest(FinishQuestContext context);
        public abstract void BuyBoosts(BuyBoostsContext context);
        public abstract void Revive(ConnectionHandlerContext context);

        public abstract void ResetDungeon(ResetDungeonContext context);
        public abstract void UpgradeDungeon(DungeonOperationContext context);
        public abstract void FinishUpgradingDungeon(DungeonOperationContext context);

        public abstract void StartDungeonBranch(StartDungeonBranchContext context);
        public abstract void ClaimDungeonRoomResults(ClaimDungeonRoomResultsContext context);
        public abstract void UpgradeTalant(UpgradeTalantContext context);
        public abstract void FinishUpgradingTalant(FinishUpgradingTalantContext context);
        public abstract void RefreshUpgradingTalant(ConnectionHandlerContext context);

        public abstract void CheatAddGold(CheatAddGoldContext context);
        public abstract void CheatAddCristalls(CheatAddCrystalsContext context);
        public abstract void CheatAddExperience(CheatAddExperienceContext context);
        public abstract void BuyHeroSlot(BuyHeroSlotContext context);
        public abstract void CheatBuyItem(BuyItemContext context);
        public abstract void CheatQuest(CheatQuestContext context);
        public abstract void CheatResetDailyRewardsTimer(CheatResetDailyRewardsTimerContext context);

        // Socials
        public abstract void Friends(FriendsContext context);
        public abstract void RemoveFriend(RemoveFriendContext context);
        public abstract void RemoveManyFriends(RemoveManyFriendsContext context);
        public abstract void AddFriend(AddFriendContext context);
        public abstract void SendEnergy(SendEnergyContext context);
        public abstract void SendEnergyAll(SendEnergyAllContext context);
        public abstract void FriendStats(FriendStatsContext context);
        public abstract void FindFriends(FindFriendsContext context);
        public abstract void GetMates(MatesContext context);

        // Menu
        public abstract void PlayerRename(PlayerRenameContext context);
        public abstract void HeroRename(HeroRenameContext context);
        public abstract void ClaimMail(ClaimMailContext context);
        public abstract void DeleteMail(DeleteMailContext context);
        public abstract void SetHeroIcon(SetHeroIconContext context);
        public abstract void ClaimDailyReward(ClaimDailyRewardContext context);

        #endregion

        #region Virtual methods

        /// <summary>
        /// Auth settings are reloaded before the test flags are set. Overrides that skip the base
        /// call lose the loader reset, the flags and the session counting.
        /// </summary>
        protected virtual void OnStart()
        {
            LoaderObject.SetActive(false);
            LoaderMeshRenderer.sortingOrder = 2;

            ReloadAuthSettings();
            RollControlModeABValue();
            RollAutoCreateHeroABValue();
            RollSkipIntroABValue();

            // CurrentSessionNum holds the count before this launch. On first launch it reads 0 and
            // stores 1; on the next launch it reads 1 and stores 2.
            CurrentSessionNum = PlayerPrefs.GetInt(SETTING_SESSION_COUNTER, 0);
            PlayerPrefs.SetInt(SETTING_SESSION_COUNTER, CurrentSessionNum + 1);
            PlayerPrefs.Save();

            Debug.Log(string.Format("Current session num: {0}", CurrentSessionNum));
        }

        protected virtual void Update()
        {
        }
        #endregion

        #region internal API
        #region ABValues

        /// <summary>
        /// Powers of two, so groups combine in one int; DefaultControlMode with SkipIntro is 1 | 4
        /// = 5.
        /// </summary>
        [Flags]
        public enum ABGroups
        {
            DefaultControlMode = 1,
            AutoCreateHero = 2,
            SkipIntro = 4,
        }
        #endregion
        #region Connection Indicators
        /// <summary>
        /// Saved to PlayerPrefs by name via ToString and parsed back in ReloadAuthSettings. None is
        /// what ClearAuthSettings sets.
        /// </summary>
        public enum AuthType
        {
            Guest,
            Email,
            Facebook,
            None,
        }

        /// <summary>
        /// Called by CoroutineHandler.Finish before the context's own callback; empty unless a
        /// subclass overrides it.
        /// </summary>
        public virtual void OnHandlerFinished(ConnectionLayer.CoroutineHandlerBase handler)
        {
        }
        #endregion
        #endregion
        #region internal functions
        /// <summary>
        /// The auth properties have private setters, so only the Set*, Clear and Reload methods
        /// below change them.
        /// </summary>
        protected string CurrentGuestId
        {
            get; private set;
        }

        protected string CurrentAccountName
        {
            get; private set;
        }

        protected string CurrentFbToken
        {
            get; private set;
        }

        protected string CurrentAccountPassword
        {
            get; private set;
        }

        protected bool CurrentHasEmailAccount
        {
            get; private set;
        }

        /// <summary>
        /// Persists type, guest id, email and password, but not the Facebook token. It then
        /// recomputes CurrentHasEmailAccount from the type, which overwrites the hasAccount value
        /// given to SetEmailAuth.
        /// </summary>
        protected void SaveAuthSettings()
        {
            PlayerPrefs.SetString(SETTING_AUTH_TYPE_STRING, CurrentAuthType.ToString());
            PlayerPrefs.SetString(SETTING_GUEST_ID_STRING, CurrentGuestId);
            PlayerPrefs.SetString(SETTING_ACCOUNT_EMAIL_STRING, CurrentAccountName);
            PlayerPrefs.SetString(SETTING_ACCOUNT_PASSWORD_STRING, CurrentAccountPassword);
            PlayerPrefs.Save();

            CurrentHasEmailAccount = CurrentAuthType == AuthType.Email;
        }

        protected void ReloadAuthSettings()
        {
            // A missing or unparsable stored type falls back to Guest. The guest id defaults to
            // null, while email and password default to empty. CurrentFbToken is not touched here.
            CurrentAuthType = Utility.EnumFromString<AuthType>(PlayerPrefs.GetString(SETTING_AUTH_TYPE_STRING, null), AuthType.Guest);
            CurrentGuestId = PlayerPrefs.GetString(SETTING_GUEST_ID_STRING, null);
            CurrentAccountName = PlayerPrefs.GetString(SETTING_ACCOUNT_EMAIL_STRING, string.Empty);
            CurrentAccountPassword = PlayerPrefs.GetString(SETTING_ACCOUNT_PASSWORD_STRING, string.Empty);
            CurrentHasEmailAccount = CurrentAuthType == AuthType.Email;
        }

        /// <summary>
        /// Changes state in memory only; nothing is persisted until SaveAuthSettings runs.
        /// CurrentGuestId is left as it was.
        /// </summary>
        protected void SetEmailAuth(string email, string password, bool hasAccount)
        {
            CurrentAuthType = AuthType.Email;
            CurrentAccountName = email;
            CurrentAccountPassword = password;
            CurrentHasEmailAccount = hasAccount;
            CurrentFbToken = string.Empty;
        }

        /// <summary>
        /// Clears the guest id, so a new one must arrive through SetGuestId, which also persists
        /// it.
        /// </summary>
        protected void SetGuestAuth()
        {
            CurrentAuthType = AuthType.Guest;
            CurrentGuestId = string.Empty;
            CurrentAccountName = string.Empty;
            CurrentAccountPassword = string.Empty;
            CurrentFbToken = string.Empty;
            CurrentHasEmailAccount = false;
        }

        protected void SetFacebookAuth(string token)
        {
            CurrentAuthType = AuthType.Facebook;
            CurrentAccountName = string.Empty;
            CurrentAccountPassword = string.Empty;
            CurrentFbToken = token;
            CurrentHasEmailAccount = false;
        }

        /// <summary>
        /// Clears the guest id and password but keeps CurrentAccountName, then writes everything
        /// out at once.
        /// </summary>
        protected void ClearAuthSettings()
        {
            CurrentAuthType = AuthType.None;
            CurrentGuestId = string.Empty;
            CurrentAccountPassword = string.Empty;

            SaveAuthSettings();
        }

        /// <summary>
        /// With Guest auth, only a non-empty id is accepted. With any other type, only an empty id
        /// is accepted, which clears it. Replacing a different existing guest id only warns.
        /// Example: with Email auth and an empty id, the id is cleared and the settings are saved.
        /// </summary>
        protected void SetGuestId(string guestId)
        {
            // check
            if (CurrentAuthType == AuthType.Guest && string.IsNullOrEmpty(guestId))
            {
                Debug.LogError("Internal Error: can't set empty GuestId while AuthType == Guest! Use 'ClearAuthSettings' method to remove old GuestId value!");
                return;
            }

            if (CurrentAuthType != AuthType.Guest && !string.IsNullOrEmpty(guestId))
            {
                Debug.LogError("Set GuestId ('" + guestId + "'), but connection is setup to login as " + CurrentAuthType + ". Received value would be ignored!");
                return;
            }

            if (!string.IsNullOrEmpty(CurrentGuestId) && !string.IsNullOrEmpty(guestId) && CurrentGuestId != guestId)
            {
                Debug.LogWarning("Set GuestId ('" + guestId + "'), but player is already registered as guest '" + CurrentGuestId + "'. New value will be used in the future!");
            }

            CurrentGuestId = guestId;
            SaveAuthSettings();
        }
        #endregion
        #region Connection Indicators

        /// <summary>
        /// Unmatched ShowLoader calls; HideLoader never drops it below 0.
        /// </summary>
        private int _showLoaderCount;

        /// <summary>
        /// Set once in OnStart from the stored counter.
        /// </summary>
        public int CurrentSessionNum;

        #endregion
    }
}
