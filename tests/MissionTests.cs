/*
 * Tests the local server's mission flow. A Viking is created and made active, a mission is started
 * with StartMissionContext and later claimed with the results the game sends, and then the hero's
 * energy, experience, gold, items and campaign progress are checked. Claim reuses the GameGuid and
 * MissionId from the start so the server can match the claim to the mission in play. Enemies adds
 * up the pack members to report a full clear. An AutoLogin reloads the player, so checks made
 * after it show what was saved.
 */
using System.Collections.Generic;
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class MissionTests : Game
{
    public MissionTests()
    {
        // The local server keeps the played mission in statics, which a new process starts without.
        LocalConnection.CurrentMissionData = null;
        LocalConnection.CurrentDungeonData = null;
    }

    HeroStats NewHero(PlayerInfo.HeroId heroId)
    {
        Assert.True(Request(new CreateHeroContext("Hero" + heroId, heroId, OnFinished), Server.CreateHero).Success);
        // Last, because the hero just created is the newest one.
        var hero = Player.Heroes.Last();
        Assert.True(Request(new SetActiveHeroContext(hero.HeroGuid, OnFinished), Server.SetActiveHero).Success);
        return PlayerInfo.ActiveHero;
    }

    StartMissionContext Start(string missionId)
    {
        return Request(new StartMissionContext(missionId, OnFinished), Server.StartMission);
    }

    /// <summary>The results GameController.claimGameResult sends after the played mission.</summary>
    ClaimMissionRewardsContext Claim(GameLoader.StartMissionData mission, GameResult result, int killed, Dictionary<string, int> usedPotions = null)
    {
        // Kills and used potions come from the caller. The final dictionary argument is always
        // sent empty.
        return Request(new ClaimMissionRewardsContext(mission.GameGuid, mission.MissionId, result,
            usedPotions ?? new Dictionary<string, int>(), killed, new Dictionary<string, int>(), OnFinished), Server.ClaimMissionResults);
    }

    static int Enemies(GameLoader.StartMissionData mission)
    {
        // Member counts summed over all packs, used as the kill count of a full clear.
        return mission.EnemiesPacks.Sum(pack => pack.Members.Count);
    }

    /// <summary>Mission gold plus the gold of the reward_gold drops, which go to the purse.</summary>
    static int Gold(GameLoader.MissionRewards rewards)
    {
        // reward_gold drops add their Count to the mission gold. For example, Gold 100 plus one
        // reward_gold of 10 gives 110.
        return rewards.Gold + rewards.Items.Where(item => item.ItemId == "reward_gold").Sum(item => item.Count);
    }

    [Fact]
    public void AWonMissionCostsEnergyAndPaysExperienceGoldAndItemsThatAreSaved()
    {
        var hero = NewHero(PlayerInfo.HeroId.Viking);
        var start = Start("m1_1");
        Assert.True(start.Success);
        // A fresh hero has 30 energy (checked in AMissionDoesNotStart…) and m1_1 takes 5, so 30 −
        // 5 = 25.
        Assert.Equal(25, hero.EnergyPoints);
        Assert.True(Enemies(start.StartMissionData) > 0);

        var claim = Claim(start.StartMissionData, GameResult.victory, Enemies(start.StartMissionData));
        Assert.True(claim.Success);
        // 50 experience for the win, which is the hero's whole experience because it started at 0.
        Assert.Equal(50, claim.Rewards.Experience);
        Assert.Equal(50, PlayerInfo.ActiveHero.Experience);
        Assert.Equal(Gold(claim.Rewards), Player.Gold);
        Assert.InRange(Gold(claim.Rewards), 100, 120);
        // 1–2 rolled drops and the first win's Good axe.
        Assert.InRange(claim.Rewards.Items.Count, 2, 3);
        Assert.Contains(PlayerInfo.Inventory.Items, item => item.Data.ItemId == "viking_axe" && item.Rarity == ItemsDB.Rarity.Good);
        foreach (var item in claim.Rewards.Items.Where(item => item.ItemId != "reward_gold"))
            Assert.True(PlayerInfo.Inventory.HasItemWithId(item.ItemId), item.ItemId);
        Assert.True(PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished("m1_1"));

        int gold = Player.Gold, items = PlayerInfo.Inventory.OccupiedSlotsCount;
        // AutoLogin reloads from saved state. Unchanged gold, item count and campaign progress
        // show that the claim was saved.
        Assert.True(Request(new AutoLoginContext(OnFinished), Server.AutoLogin).Success);
        Assert.Equal(gold, Player.Gold);
        Assert.Equal(items, PlayerInfo.Inventory.OccupiedSlotsCount);
        Assert.True(Player.Heroes.Single().CampaignInfo.IsMissionAccomplished("m1_1"));
    }

    [Fact]
    public void OnlyTheFirstWinPaysTheHerosItem()
    {
        NewHero(PlayerInfo.HeroId.Viking);
        var first = Start("m1_1").StartMissionData;
        Assert.Contains(Claim(first, GameResult.victory, Enemies(first)).Rewards.Items, item => item.ItemId == "viking_axe");

        var again = Start("m1_1").StartMissionData;
        var claim = Claim(again, GameResult.victory, Enemies(again));
        Assert.True(claim.Success);
        Assert.DoesNotContain(claim.Rewards.Items, item => item.ItemId == "viking_axe");
        // A repeat win still pays 50 experience (50 + 50 = 100) but no viking_axe.
        Assert.Equal(100, PlayerInfo.ActiveHero.Experience);
    }

    [Fact]
    public void ALostMissionPaysNothingButSpendsTheUsedPotions()
    {
        var hero = NewHero(PlayerInfo.HeroId.Viking);
        // CheatBuyItem supplies the health potions that the claim reports as used.
        Assert.True(Request(new BuyItemContext("shop_potion_health", OnFinished), Server.CheatBuyItem).Success);
        var mission = Start("m1_1").StartMissionData;

        // A defeat reported with half the enemies killed and two potion_health_small used.
        var claim = Claim(mission, GameResult.defeated, Enemies(mission) / 2, new Dictionary<string, int> { { "potion_health_small", 2 } });
        Assert.True(claim.Success);
        Assert.Equal(0, hero.Experience);
        Assert.Equal(0, Player.Gold);
        Assert.False(hero.CampaignInfo.IsMissionAccomplished("m1_1"));
        Assert.DoesNotContain(claim.Rewards.Items, item => item.ItemId == "viking_axe");
        // Three potions are expected to remain once the two reported ones are spent.
        Assert.Equal(3, PlayerInfo.Inventory.Items.Single(item => item.Data.ItemId == "potion_health_small").Count);
    }

    [Fact]
    public void ASurvivalMissionCostsATokenAndPaysPerKill()
    {
        var hero = NewHero(PlayerInfo.HeroId.Viking);
        Assert.True(Request(new BuyItemContext("shop_survivalticket_small_pack", OnFinished), Server.CheatBuyItem).Success);
        int tokens = hero.SurvivalTokens;
        var start = Start("m1_surv");
        Assert.True(start.Success);
        // A survival start takes one token and no energy, which stays at 30.
        Assert.Equal(tokens - 1, hero.SurvivalTokens);
        Assert.Equal(30, hero.EnergyPoints);

        var claim = Claim(start.StartMissionData, GameResult.victory, 7);
        Assert.True(claim.Success);
        // 7 kills pay 14 gold, two per kill.
        Assert.Equal(14, claim.Rewards.Gold);
        Assert.Equal(Gold(claim.Rewards), Player.Gold);
        Assert.Equal(40, hero.Experience);
    }

    [Fact]
    public void AMissionDoesNotStartWithoutItsCostOrLevelAndSpendsNothing()
    {
        var hero = NewHero(PlayerInfo.HeroId.Viking);
        // Neither refusal spends anything: energy stays at 30.
        Assert.Equal(ErrorCode.NotEnoughLevel, Start("m1_3").ErrorCode);
        Assert.Equal(ErrorCode.NotEnoughSurvivalTokens, Start("m1_surv").ErrorCode);
        Assert.Equal(30, hero.EnergyPoints);

        // Six starts of m1_1 at 5 energy each use up all 30, so the seventh is refused with
        // NotEnoughEnergy.
        for (int i = 0; i < 6; i++) Assert.True(Start("m1_1").Success);
        Assert.Equal(0, hero.EnergyPoints);
        var start = Start("m1_1");
        Assert.False(start.Success);
        Assert.Equal(ErrorCode.NotEnoughEnergy, start.ErrorCode);
    }

    [Fact]
    public void OnlyTheStartedMissionCanBeClaimed()
    {
        NewHero(PlayerInfo.HeroId.Viking);
        var notStarted = new GameLoader.StartMissionData { GameGuid = System.Guid.Empty.ToString(), MissionId = "m1_1" };
        // With no mission started, any claim answers GameNotFound.
        Assert.Equal(ErrorCode.GameNotFound, Claim(notStarted, GameResult.victory, 5).ErrorCode);

        Start("m1_1");
        var other = new GameLoader.StartMissionData { GameGuid = System.Guid.Empty.ToString(), MissionId = "m1_2" };
        // After m1_1 has been started, a claim naming m1_2 does not match it and pays nothing.
        var claim = Claim(other, GameResult.victory, 5);
        Assert.Equal(ErrorCode.GameNotFound, claim.ErrorCode);
        Assert.False(PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished("m1_2"));
        Assert.Equal(0, Player.Gold);
    }

    [Fact]
    public void ASecondRequestWhileOneRunsFails()
    {
        NewHero(PlayerInfo.HeroId.Viking);
        StartMissionContext second = null;
        // The handler starts a second mission from inside the first request, while the first is
        // still running, so the second fails with InternalError.
        var first = Request(new StartMissionContext("m1_1", OnFinished), context =>
        {
            Server.StartMission(context);
            Server.StartMission(second = new StartMissionContext("m1_1", null));
        });
        Assert.True(first.Success);
        Assert.Equal(ErrorCode.InternalError, second.ErrorCode);
        // Only the first start spent energy: 30 − 5 = 25.
        Assert.Equal(25, PlayerInfo.ActiveHero.EnergyPoints);
    }
}
