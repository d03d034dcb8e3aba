/*
 * Request and result objects for the ConnectionManager operations. The caller builds a context
 * with its inputs and a completion callback, then passes it to the matching ConnectionManager
 * method. The handler writes Success, ErrorCode and any result fields into that same object.
 * CoroutineHandler.Finish then hands the object back through OnFinishedHandler. Inputs are mostly
 * readonly and fixed by the constructors, while result fields such as dungeon data or friend lists
 * stay unset until the handler fills them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Connection
{
   

    /// <summary>
    /// Shared base for every request: the handler fills in Success and ErrorCode, and the callback
    /// receives this same instance, so results are read from it rather than returned.
    /// </summary>
    public class ConnectionHandlerContext
    {
        public bool Success;
        public ErrorCode ErrorCode;
        /// <summary>
        /// May be null; Finish checks for null before invoking it with the context itself.
        /// </summary>
        public Action<ConnectionHandlerContext> OnFinishedHandler;

        public ConnectionHandlerContext(Action<ConnectionHandlerContext> handler)
        {
            // Starts as failure, so a handler that ends without setting it reports failure to the
            // callback.
            Success = false;
            ErrorCode = ErrorCode.NoError;
            OnFinishedHandler = handler;
        }
    }

    public class LoginContext : ConnectionHandlerContext
    {
        /// <summary>
        /// Readonly, so the choice is fixed when the request is built and cannot change while it is
        /// in flight.
        /// </summary>
        public readonly bool ForceLinkThisGuest;

        public LoginContext(Action<ConnectionHandlerContext> handler, bool forceLinkThisGuest)
            : base(handler)
        {
            ForceLinkThisGuest = forceLinkThisGuest;
        }
    }

    public class AutoLoginContext : LoginContext
    {
        /// <summary>
        /// Always passes false for forceLinkThisGuest.
        /// </summary>
        public AutoLoginContext(Action<ConnectionHandlerContext> handler)
            : base(handler, false)
        {
        }
    }

    public class RegisterGuestContext : LoginContext
    {
        /// <summary>
        /// Always passes false for forceLinkThisGuest, like AutoLoginContext.
        /// </summary>
        public RegisterGuestContext(Action<ConnectionHandlerContext> handler)
            : base(handler, false)
        {
        }
    }

    public class LoginEmailContext : LoginContext
    {
        public readonly string Email;
        public readonly string Password;

        /// <summary>
        /// ConnectionManager uses this one type for both LoginEmail and RegisterEmail;
        /// forceLinkThisGuest defaults to false when omitted.
        /// </summary>
        public LoginEmailContext(string email, string password, Action<ConnectionHandlerContext> handler, bool forceLinkThisGuest = false)
            : base(handler, forceLinkThisGuest)
        {
            Email = email;
            Password = password;
        }
    }

    public class LoginFacebookContext : LoginContext
    {
        public LoginFacebookContext(Action<ConnectionHandlerContext> handler, bool forceLinkThisGuest = false)
            : base(handler, forceLinkThisGuest)
        {
        }
    }

    public class CreateHeroContext : ConnectionHandlerContext
    {
        public readonly string HeroName;
        public readonly PlayerInfo.HeroId HeroId;

        public CreateHeroContext(string heroName, PlayerInfo.HeroId heroId, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            HeroName = heroName;
            HeroId = heroId;
        }
    }

    public class RemoveHeroContext : ConnectionHandlerContext
    {
        public readonly int HeroGuid;

        public RemoveHeroContext(int heroGuid, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            HeroGuid = heroGuid;
        }
    }

    public class CheckHeroNameContext : ConnectionHandlerContext
    {
        public readonly string HeroName;

        public CheckHeroNameContext(string heroName, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            HeroName = heroName;
        }
    }

    public class SetActiveHeroContext : ConnectionHandlerContext
    {
        public readonly int HeroGuid;

        public SetActiveHeroContext(int heroGuid, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            HeroGuid = heroGuid;
        }
    }

    public class SetTutorialPassedContext : ConnectionHandlerContext
    {
        public readonly string TutorialType;
        /// <summary>
        /// Kept apart from OnFinishedHandler and not readonly, so it can be swapped after
        /// construction; it takes no arguments, unlike the context callback.
        /// </summary>
        public Action UserCallback;

        public SetTutorialPassedContext(string tutorialType, Action userCallback, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            TutorialType = tutorialType;
            UserCallback = userCallback;
        }
    }

    public class UsePromocodeContext : ConnectionHandlerContext
    {
        public readonly string PromocodeString;

        public UsePromocodeContext(string promocodeString, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            PromocodeString = promocodeString;
        }
    }

    public class PlayerRenameContext : ConnectionHandlerContext
    {
        public string Name;

        public PlayerRenameContext(string name, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            Name = name;
        }
    }

    public class UpgradeTalantContext : ConnectionHandlerContext
    {
        public readonly HeroStats.TalantId TalantId;
        public readonly bool InstantUpgrade;

        public UpgradeTalantContext(HeroStats.TalantId talantId, bool instantUpgrade, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            TalantId = talantId;
            InstantUpgrade = instantUpgrade;
        }
    }

    public class FinishUpgradingTalantContext : ConnectionHandlerContext
    {
        public readonly HeroStats.TalantId TalantId;

        public FinishUpgradingTalantContext(HeroStats.TalantId talantId, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            TalantId = talantId;
        }
    }

    public class FriendsContext : ConnectionHandlerContext
    {
        /// <summary>
        /// Not set by the constructor, so it stays null until a handler assigns it.
        /// </summary>
        public List<FriendProfile> friends;

        public FriendsContext(Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
        }
    }

    public class RemoveFriendContext : ConnectionHandlerContext
    {
        public FriendProfile profile = default(FriendProfile);

        public RemoveFriendContext(FriendProfile fp, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            profile = fp;
        }
    }

    public class RemoveManyFriendsContext : ConnectionHandlerContext
    {
        public FriendState State = default(FriendState);

        public RemoveManyFriendsContext(FriendState state, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            State = state;
        }
    }

    public class SendEnergyContext : ConnectionHandlerContext
    {
        public FriendProfile profile = default(FriendProfile);

        public SendEnergyContext(FriendProfile fp, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            profile = fp;
        }
    }

    public class SendEnergyAllContext : ConnectionHandlerContext
    {
        public SendEnergyAllContext(Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
        }
    }

    public class AddFriendContext : ConnectionHandlerContext
    {
        public FriendProfile profile = default(FriendProfile);

        public AddFriendContext(FriendProfile fp, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            profile = fp;
        }
    }

    public class FriendStatsContext : ConnectionHandlerContext
    {
        public FriendProfile profile = default(FriendProfile);

        public FriendStatsContext(FriendProfile fp, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            profile = fp;
        }
    }

    public class FindFriendsContext : ConnectionHandlerContext
    {
        public string value;
        /// <summary>
        /// Result list, explicitly null until the search handler fills it; callers must check for
        /// null on failure.
        /// </summary>
        public List<FriendProfile> friends = null;

        public FindFriendsContext(string v, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            value = v;
        }
    }

    public class MatesContext : ConnectionHandlerContext
    {
        /// <summary>
        /// Like FriendsContext.friends, this is null until a handler assigns it.
        /// </summary>
        public List<FriendProfile> friends;

        public MatesContext(Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
        }
    }

    public class HeroRenameContext : ConnectionHandlerContext
    {
        public string Name;

        public HeroRenameContext(string name, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            Name = name;
        }
    }

    public class SetHeroIconContext : ConnectionHandlerContext
    {
        public readonly string IconId;

        public SetHeroIconContext(string iconId, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            IconId = iconId;
        }
    }

    public class CheatAddGoldContext : ConnectionHandlerContext
    {
        public readonly int GoldAmount;

        public CheatAddGoldContext(int goldAmount, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            GoldAmount = goldAmount;
        }
    }

    public class CheatAddCrystalsContext : ConnectionHandlerContext
    {
        public readonly int CrystalsAmount;

        public CheatAddCrystalsContext(int cristallsAmount, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            CrystalsAmount = cristallsAmount;
        }
    }

    public class CheatAddExperienceContext : ConnectionHandlerContext
    {
        public readonly int ExperienceAmount;

        public CheatAddExperienceContext(int experienceAmount, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            ExperienceAmount = experienceAmount;
        }
    }

    public class BuyHeroSlotContext : ConnectionHandlerContext
    {
        public BuyHeroSlotContext(Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
        }
    }

    public class CheatQuestContext : ConnectionHandlerContext
    {
        public string QuestId;
        public string Arg;

        public CheatQuestContext(string questId, string arg, Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            QuestId = questId;
            Arg = arg;
        }
    }

    public class CheatResetDailyRewardsTimerContext : ConnectionHandlerContext
    {
        public CheatResetDailyRewardsTimerContext(Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
        }
    }

    
    /// <summary>
    /// Base for dungeon requests; UpgradeDungeon and FinishUpgradingDungeon take it directly with
    /// only the dungeon id.
    /// </summary>
    public class DungeonOperationContext : ConnectionHandlerContext
    {
        public readonly string DungeonId;

        public DungeonOperationContext(Action<ConnectionHandlerContext> handler, string dungeonId)
            : base(handler)
        {
            DungeonId = dungeonId;
        }
    }

    public class ResetDungeonContext : DungeonOperationContext
    {
        public readonly bool InstantReset;

        public ResetDungeonContext(Action<ConnectionHandlerContext> handler, string dungeonId, bool instantReset)
            : base(handler, dungeonId)
        {
            InstantReset = instantReset;
        }
    }

    public class StartDungeonBranchContext : DungeonOperationContext
    {
        public readonly int BranchIdx;

        // result
        public GameLoader.StartDungeonData DungeonData;
        /// <summary>
        /// Set by the handler alongside DungeonData; unset on failure.
        /// </summary>
        public GameLoader.StartMissionData FirstMissionData;

        public StartDungeonBranchContext(Action<ConnectionHandlerContext> handler, string dungeonId, int branchIdx)
            : base(handler, dungeonId)
        {
            BranchIdx = branchIdx;
        }
    }

    public class ClaimDungeonRoomResultsContext : DungeonOperationContext
    {
        // request
        public readonly string DungeonGameGuid;
        public readonly string MissionGameGuid;
        public readonly int RoomIdx;
        /// <summary>
        /// Unlike the other request inputs this is not readonly, so it can be changed after the
        /// context is built.
        /// </summary>
        public GameResult Result;
        public readonly int KilledEnemies;
        public readonly Dictionary<string, int> UsedPotions;
        public readonly Dictionary<string, int> KillStats;

        // result
        public bool IsDungeonCollapsed;
        /// <summary>
        /// Result flags written by the handler; both stay false unless it sets them.
        /// </summary>
        public bool IsDungeonFinished;
        public GameLoader.MissionRewards Rewards;

        public GameLoader.StartDungeonData DungeonData;
        /// <summary>
        /// Filled by the handler together with DungeonData; left unset on failure.
        /// </summary>
        public GameLoader.StartMissionData NextMissionData;

        /// <summary>
        /// Note the argument order: usedPotions comes before killedEnemies, although the fields are
        /// declared the other way round.
        /// </summary>
        public ClaimDungeonRoomResultsContext(Action<ConnectionHandlerContext> handler, string dungeonId, string dungeonGameGuid, string missionGameGuid, int roomIdx, GameResult result, Dictionary<string, int> usedPotions, int killedEnemies, Dictionary<string, int> killStats)
            : base(handler, dungeonId)
        {
            DungeonGameGuid = dungeonGameGuid;
            MissionGameGuid = missionGameGuid;
            RoomIdx = roomIdx;
            Result = result;
            KilledEnemies = killedEnemies;
            // Both dictionaries are copied, so later edits to the caller's dictionaries do not
            // change the request. Passing null for either throws ArgumentNullException from the
            // Dictionary copy constructor.
            UsedPotions = new Dictionary<string, int>(usedPotions);
            KillStats = new Dictionary<string, int>(killStats);
        }
    }
}
