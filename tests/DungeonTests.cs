/*
 * Drives one Viking hero's dungeon through the local server's requests. A reset generates the
 * branches and rooms, a branch start costs gold, and room claims walk the rooms in order. An
 * upgrade and its finishing move the dungeon to the next level. The constructor creates the hero
 * and makes it active, so every test starts with a collapsed level-0 "Dungeon_1" and an empty
 * purse.
 */
using System.Collections.Generic;
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class DungeonTests : Game
{
    const string DungeonId = "Dungeon_1";

    public DungeonTests()
    {
        // The local server keeps the played dungeon in statics, which a new process starts without.
        LocalConnection.CurrentMissionData = null;
        LocalConnection.CurrentDungeonData = null;

        Assert.True(Request(new CreateHeroContext("Viking", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero).Success);
        Assert.True(Request(new SetActiveHeroContext(Player.Heroes.Single().HeroGuid, OnFinished), Server.SetActiveHero).Success);
    }

    /// <summary>
    /// Looked up anew on each read, so after an AutoLogin and SetActiveHero it returns the reloaded
    /// dungeon, not the earlier object.
    /// </summary>
    static DungeonInstance Dungeon { get { return PlayerInfo.ActiveHero.CampaignInfo.Dungeons[DungeonId]; } }

    void AddGold(int gold) { Assert.True(Request(new CheatAddGoldContext(gold, OnFinished), Server.CheatAddGold).Success); }

    void AddCrystals(int crystals) { Assert.True(Request(new CheatAddCrystalsContext(crystals, OnFinished), Server.CheatAddCristalls).Success); }

    ResetDungeonContext Reset(bool instant)
    {
        // With instant set the reset is paid in crystals; the tests show 10 crystals suffice and
        // fewer fail with NotEnoughCrystals.
        return Request(new ResetDungeonContext(OnFinished, DungeonId, instant), Server.ResetDungeon);
    }

    DungeonOperationContext Upgrade() { return Request(new DungeonOperationContext(OnFinished, DungeonId), Server.UpgradeDungeon); }

    DungeonOperationContext FinishUpgrading() { return Request(new DungeonOperationContext(OnFinished, DungeonId), Server.FinishUpgradingDungeon); }

    StartDungeonBranchContext StartBranch(int branchIdx)
    {
        return Request(new StartDungeonBranchContext(OnFinished, DungeonId, branchIdx), Server.StartDungeonBranch);
    }

    /// <summary>The results GameController.claimGameResult sends after a played room.</summary>
    ClaimDungeonRoomResultsContext Claim(GameLoader.StartDungeonData dungeon, GameLoader.StartMissionData room, GameResult result, int roomIdx = -1)
    {
        // The kill count is every member of every pack on a victory and 0 on any other result.
        int killed = result == GameResult.victory ? room.EnemiesPacks.Sum(pack => pack.Members.Count) : 0;
        // A negative roomIdx claims the dungeon's current room. An explicit index lets a test
        // claim a room out of turn.
        return Request(new ClaimDungeonRoomResultsContext(OnFinished, dungeon.DungeonId, dungeon.DungeonGameGuid, room.GameGuid,
            roomIdx < 0 ? dungeon.CurrentRoomIdx : roomIdx, result, new Dictionary<string, int>(), killed, new Dictionary<string, int>()),
            Server.ClaimDungeonRoomResults);
    }

    /// <summary>Wins every room of a started branch, as the game plays one room after another.</summary>
    ClaimDungeonRoomResultsContext WinBranch(StartDungeonBranchContext start)
    {
        Assert.True(start.Success, start.ErrorCode.ToString());
        var claim = Claim(start.DungeonData, start.FirstMissionData, GameResult.victory);
        // Each claim's DungeonData and NextMissionData feed the next claim until the server
        // reports the dungeon finished or a claim fails.
        while (claim.Success && !claim.IsDungeonFinished)
            claim = Claim(claim.DungeonData, claim.NextMissionData, GameResult.victory);
        Assert.True(claim.Success);
        return claim;
    }

    static MissionsDB.MissionRewardsData RoomRewards(DungeonInstance.Room room)
    {
        // Rewards are indexed by dungeon level plus room difficulty: a level-0 dungeon with a
        // difficulty-1 room reads Rewards[1].
        return Dungeon.DungeonInfo.Rewards[Dungeon.Level + room.RoomInfo.Difficulty];
    }

    [Fact]
    public void AClearedBranchPaysAllItsRoomsAndStaysClearedAfterAReload()
    {
        AddGold(1000);
        Assert.Equal(DungeonInstance.DungeonState.Collapsed, Dungeon.GetCurrentState());
        Assert.True(Reset(false).Success);
        Assert.Equal(DungeonInstance.DungeonState.Generated, Dungeon.GetCurrentState());
        Assert.Equal(2, Dungeon.Branches.Count);
        Assert.Equal(4, Dungeon.Rooms.Count);

        var start = StartBranch(0);
        Assert.True(start.Success);
        // Branch 0 costs 50 gold: 1000 becomes 950.
        Assert.Equal(950, Player.Gold);
        var first = Claim(start.DungeonData, start.FirstMissionData, GameResult.victory);
        Assert.True(first.Success);
        Assert.False(first.IsDungeonFinished);
        Assert.Equal(1, first.DungeonData.CurrentRoomIdx);
        Assert.NotNull(first.NextMissionData);
        // Nothing is paid before the branch's checkpoint.
        Assert.Equal(950, Player.Gold);
        Assert.Equal(0, PlayerInfo.ActiveHero.Experience);

        var last = Claim(first.DungeonData, first.NextMissionData, GameResult.victory);
        Assert.True(last.Success);
        Assert.True(last.IsDungeonFinished);
        var branch = Dungeon.Rooms.Where(room => room.BranchIdx == 0).ToList();
        Assert.All(branch, room => Assert.True(room.IsCleared));
        Assert.Equal(branch.Sum(room => RoomRewards(room).Experience), PlayerInfo.ActiveHero.Experience);
        // Gold dropped as "reward_gold" items goes straight into the purse, so the expected total
        // adds it to each room's fixed gold.
        int drops = last.Rewards.Items.Where(item => item.ItemId == "reward_gold").Sum(item => item.Count);
        Assert.Equal(950 + branch.Sum(room => RoomRewards(room).Gold) + drops, Player.Gold);
        foreach (var item in last.Rewards.Items.Where(item => item.ItemId != "reward_gold"))
            Assert.True(PlayerInfo.Inventory.HasItemWithId(item.ItemId), item.ItemId);

        // Taken before the reload, which builds new room objects, so it is compared by Coords and
        // not by reference.
        var hub = Dungeon.GetRoom(0, 1);
        Assert.True(Request(new AutoLoginContext(OnFinished), Server.AutoLogin).Success);
        Assert.True(Request(new SetActiveHeroContext(Player.Heroes.Single().HeroGuid, OnFinished), Server.SetActiveHero).Success);
        Assert.Equal(DungeonInstance.DungeonState.Generated, Dungeon.GetCurrentState());
        Assert.True(Dungeon.GetRoom(0, 0).IsCleared && Dungeon.GetRoom(0, 1).IsCleared);
        Assert.False(Dungeon.GetRoom(1, 0).IsCleared || Dungeon.GetRoom(1, 1).IsCleared);
        Assert.Equal(1, Dungeon.ClearedBrunchesCount);
        // The rooms behind the entrance branch keep its checkpoint as their parent.
        Assert.Equal(hub.Coords, Dungeon.GetRoom(1, 0).ParentCheckpoint.Coords);
        Assert.Same(Dungeon.GetRoom(0, 1), Dungeon.GetRoom(1, 1).ParentCheckpoint);
        Assert.Null(Dungeon.GetRoom(0, 0).ParentCheckpoint);
    }

    [Fact]
    public void AReloadKeepsEachRoomsParentCheckpointAndTheCollapseTimeOutsideUtc()
    {
        string zone = System.Environment.GetEnvironmentVariable("TZ");
        // In POSIX notation "Etc/GMT-5" is five hours ahead of UTC. ClearCachedData makes
        // TimeZoneInfo pick up the new TZ, and the finally block restores the old zone the same
        // way.
        System.Environment.SetEnvironmentVariable("TZ", "Etc/GMT-5");
        System.TimeZoneInfo.ClearCachedData();
        try
        {
            // At level 1 the dungeon has three branches, so room (2, 0) exists.
            Dungeon.HACK_SetLevel(1);
            Assert.True(Reset(false).Success);
            var collapse = Dungeon.DungeonCollapseTime;
            // A branch off the entrance's first room, and one off another branch's checkpoint.
            Dungeon.GetRoom(1, 0).ParentCheckpoint = Dungeon.GetRoom(0, 0);
            Dungeon.GetRoom(2, 0).ParentCheckpoint = Dungeon.GetRoom(1, 1);
            // The parents were set straight on the in-memory rooms, so the player is saved for the
            // reload to read them back.
            LocalConnection.SavePlayerLocal();

            Assert.True(Request(new AutoLoginContext(OnFinished), Server.AutoLogin).Success);
            Assert.True(Request(new SetActiveHeroContext(Player.Heroes.Single().HeroGuid, OnFinished), Server.SetActiveHero).Success);
            Assert.Same(Dungeon.GetRoom(0, 0), Dungeon.GetRoom(1, 0).ParentCheckpoint);
            Assert.Same(Dungeon.GetRoom(1, 1), Dungeon.GetRoom(2, 0).ParentCheckpoint);
            // The collapse time must survive the save and load within a second, not shifted by the
            // five-hour offset.
            Assert.InRange((Dungeon.DungeonCollapseTime - collapse).TotalSeconds, -1, 1);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("TZ", zone);
            System.TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void ABranchStartsOnlyInAGeneratedDungeonForItsGoldAndOnce()
    {
        AddGold(40);
        // Before any reset the dungeon is collapsed, and a start fails with InternalError. After
        // the reset, 40 gold falls short of the entrance branch's 50.
        Assert.Equal(ErrorCode.InternalError, StartBranch(0).ErrorCode);
        Assert.True(Reset(false).Success);
        Assert.Equal(ErrorCode.NotEnoughGold, StartBranch(0).ErrorCode);
        Assert.Equal(40, Player.Gold);

        AddGold(10);
        WinBranch(StartBranch(0));
        int gold = Player.Gold;
        // A cleared branch can't be started again, and the refused start charges nothing.
        Assert.Equal(ErrorCode.InternalError, StartBranch(0).ErrorCode);
        Assert.Equal(gold, Player.Gold);
        // The last branch costs 100; the entrance branch's rooms paid at least that.
        Assert.True(StartBranch(1).Success);
        Assert.Equal(gold - 100, Player.Gold);
    }

    [Fact]
    public void ALostOrUnknownRoomPaysNothingAndClearsNothing()
    {
        // Exactly the branch's 50 gold, so the purse is 0 after the start and shows that nothing
        // was paid.
        AddGold(50);
        Reset(false);
        var start = StartBranch(0);
        // Room 1 is not the current room, so the claim fails with GameNotFound and the current
        // index stays 0.
        Assert.Equal(ErrorCode.GameNotFound, Claim(start.DungeonData, start.FirstMissionData, GameResult.victory, 1).ErrorCode);
        Assert.Equal(0, start.DungeonData.CurrentRoomIdx);

        var lost = Claim(start.DungeonData, start.FirstMissionData, GameResult.defeated);
        Assert.True(lost.Success);
        Assert.True(lost.IsDungeonFinished);
        Assert.Equal(0, Player.Gold);
        Assert.Equal(0, PlayerInfo.ActiveHero.Experience);
        Assert.False(Dungeon.GetRoom(0, 0).IsCleared);
    }

    [Fact]
    public void AGeneratedDungeonResetsOnlyForCrystalsAndLosesItsProgress()
    {
        Assert.True(Reset(false).Success);
        // A generated dungeon refuses a free reset; the paid reset then fails for want of
        // crystals.
        Assert.Equal(ErrorCode.InternalError, Reset(false).ErrorCode);
        Assert.Equal(ErrorCode.NotEnoughCrystals, Reset(true).ErrorCode);
        AddGold(50);
        WinBranch(StartBranch(0));
        Assert.Equal(1, Dungeon.ClearedBrunchesCount);

        AddCrystals(10);
        Assert.True(Reset(true).Success);
        // The paid reset takes all 10 crystals.
        Assert.Equal(0, Player.Crystals);
        Assert.Equal(DungeonInstance.DungeonState.Generated, Dungeon.GetCurrentState());
        Assert.Equal(0, Dungeon.ClearedBrunchesCount);
        Assert.DoesNotContain(Dungeon.Rooms, room => room.IsCleared);
    }

    [Fact]
    public void AClearedDungeonUpgradesForGoldAndFinishesForCrystalsToTheNextLevel()
    {
        // The gold covers both branch starts (50 and 100) and the 500-gold upgrade. The 20
        // crystals pay for finishing the upgrade, leaving 0.
        AddGold(1000);
        AddCrystals(20);
        Reset(false);
        WinBranch(StartBranch(0));
        WinBranch(StartBranch(1));
        int gold = Player.Gold;

        Assert.True(Upgrade().Success);
        Assert.Equal(gold - 500, Player.Gold);
        Assert.Equal(DungeonInstance.DungeonState.Upgrading, Dungeon.GetCurrentState());
        // The level rises on Upgrade, before FinishUpgrading.
        Assert.Equal(1, Dungeon.Level);

        Assert.True(FinishUpgrading().Success);
        Assert.Equal(0, Player.Crystals);
        Assert.Equal(DungeonInstance.DungeonState.Collapsed, Dungeon.GetCurrentState());
        Assert.True(Reset(false).Success);
        Assert.Equal(1, Dungeon.Level);
        Assert.Equal(3, Dungeon.Branches.Count);
    }

    [Fact]
    public void AnUpgradeNeedsTheLastBranchClearedGoldCrystalsAndAHigherLevel()
    {
        // 150 gold pays exactly for starting both branches.
        AddGold(150);
        Assert.Equal(ErrorCode.InternalError, Upgrade().ErrorCode);
        Assert.Equal(ErrorCode.InternalError, FinishUpgrading().ErrorCode);
        Reset(false);
        WinBranch(StartBranch(0));
        // With only the entrance branch cleared, an upgrade still fails with InternalError.
        Assert.Equal(ErrorCode.InternalError, Upgrade().ErrorCode);
        WinBranch(StartBranch(1));
        // Four rooms pay less than the upgrade's 500 gold.
        Assert.Equal(ErrorCode.NotEnoughGold, Upgrade().ErrorCode);
        Assert.Equal(0, Dungeon.Level);

        AddGold(500);
        Assert.True(Upgrade().Success);
        // While upgrading, no branch can be started.
        Assert.Equal(ErrorCode.InternalError, StartBranch(0).ErrorCode);
        Assert.Equal(ErrorCode.NotEnoughCrystals, FinishUpgrading().ErrorCode);
        Assert.Equal(DungeonInstance.DungeonState.Upgrading, Dungeon.GetCurrentState());

        // Level 1 is the last one.
        AddCrystals(20);
        AddGold(1000);
        FinishUpgrading();
        Reset(false);
        // Level 1 has three branches, and all must be cleared before an upgrade is tried.
        for (int branch = 0; branch < 3; branch++) WinBranch(StartBranch(branch));
        int gold = Player.Gold;
        Assert.Equal(ErrorCode.InternalError, Upgrade().ErrorCode);
        Assert.Equal(1, Dungeon.Level);
        Assert.Equal(gold, Player.Gold);
    }
}
