/*
 * Exercises talent upgrades of an active Viking through server requests, each sent with the
 * inherited Request helper, which waits for the OnFinished callback. NewViking must run first in
 * each test, since the upgrade requests act on the active hero. Reload drops the in-memory player
 * and loads it again, so assertions after it check saved state. Costs are read off balances: a
 * first level costs 100 gold or 5 crystals, and level two 200 gold.
 */
using System.Threading;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class TrainerTests : Game
{
    /// <summary>
    /// The talent every helper acts on unless another is passed.
    /// </summary>
    const HeroStats.TalantId Talent = HeroStats.TalantId.Passive1;

    /// <summary>A Viking made active, with the given gold and crystals from the cheat requests.</summary>
    void NewViking(int gold = 0, int crystals = 0)
    {
        Assert.True(Request(new CreateHeroContext("Ragnar", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero).Success);
        Assert.True(Request(new SetActiveHeroContext(Player.Heroes[0].HeroGuid, OnFinished), Server.SetActiveHero).Success);
        // A zero amount skips the request, so the balance keeps its starting value.
        if (gold > 0) Request(new CheatAddGoldContext(gold, OnFinished), Server.CheatAddGold);
        if (crystals > 0) Request(new CheatAddCrystalsContext(crystals, OnFinished), Server.CheatAddCristalls);
    }

    void AddExperience(int amount)
    {
        Request(new CheatAddExperienceContext(amount, OnFinished), Server.CheatAddExperience);
    }

    ConnectionHandlerContext Upgrade(bool instant, HeroStats.TalantId talent = Talent)
    {
        return Request(new UpgradeTalantContext(talent, instant, OnFinished), Server.UpgradeTalant);
    }

    ConnectionHandlerContext Finish(HeroStats.TalantId talent = Talent)
    {
        return Request(new FinishUpgradingTalantContext(talent, OnFinished), Server.FinishUpgradingTalant);
    }

    /// <summary>
    /// A getter rather than a cached field, so after Reload it returns the reloaded hero.
    /// </summary>
    static HeroStats Hero { get { return PlayerInfo.ActiveHero; } }

    /// <summary>Loads the player back from what the local server saved.</summary>
    static void Reload()
    {
        PlayerInfo.HACK_Unload();
        LocalConnection.LoadPlayerLocal();
    }

    [Fact]
    public void AnUpgradeForGoldRunsItsTimeAndFinishingItEarlyCostsCrystals()
    {
        // The experience below raises the hero level, which upgrades past the first talent level
        // need.
        NewViking(gold: 300, crystals: 11);
        AddExperience(120);
        Assert.True(Upgrade(true).Success);
        // The instant first level costs 5 crystals: 11 − 5 = 6.
        Assert.Equal(6, Player.Crystals);

        Assert.True(Upgrade(false).Success);

        // The level-two upgrade takes 200 gold (300 − 200 = 100), and the level stays 1 while it
        // runs.
        Assert.Equal(100, Player.Gold);
        Assert.Equal(1, Hero.TalantLevel(Talent));
        Assert.Equal(Talent, Hero.UpgradingTalantId);
        // The running upgrade survives a reload, so it was saved.
        Reload();
        Assert.Equal(Talent, Hero.UpgradingTalantId);

        // Level 2 takes 300 s; finishing at once costs all 6 crystals.
        Assert.True(Finish().Success);
        Assert.Equal(0, Player.Crystals);
        Assert.Equal(2, Hero.TalantLevel(Talent));
        Assert.Equal(HeroStats.TalantIdNone, Hero.UpgradingTalantId);
        Reload();
        Assert.Equal(2, Hero.TalantLevel(Talent));
    }

    [Fact]
    public void ARefreshFinishesAnUpgradeOnlyOnceItsTimeHasPassed()
    {
        NewViking(gold: 100);
        Assert.True(Upgrade(false).Success);

        // A refresh before the upgrade's time has passed leaves it running at level 0.
        Assert.True(Request(new ConnectionHandlerContext(OnFinished), Server.RefreshUpgradingTalant).Success);
        Assert.Equal(0, Hero.TalantLevel(Talent));
        Assert.Equal(Talent, Hero.UpgradingTalantId);

        // The first level takes 2 s of real time.
        Thread.Sleep(2100);
        Assert.True(Request(new ConnectionHandlerContext(OnFinished), Server.RefreshUpgradingTalant).Success);
        Assert.Equal(1, Hero.TalantLevel(Talent));
        Assert.Equal(HeroStats.TalantIdNone, Hero.UpgradingTalantId);
        // The level gained by the refresh is saved.
        Reload();
        Assert.Equal(1, Hero.TalantLevel(Talent));
    }

    [Fact]
    public void AnUpgradeNeedsTheMoneyTheHeroLevelAndNoOtherUpgradeRunning()
    {
        NewViking(gold: 50, crystals: 4);
        // 50 gold is below the 100 that a first level costs.
        Assert.Equal(ErrorCode.NotEnoughGold, Upgrade(false).ErrorCode);
        // 4 crystals are below the 5 that an instant first level costs.
        Assert.Equal(ErrorCode.NotEnoughCrystals, Upgrade(true).ErrorCode);
        // Nothing is upgrading, so there is nothing to finish.
        Assert.Equal(ErrorCode.CantUpgradeTalant, Finish().ErrorCode);

        Request(new CheatAddCrystalsContext(1, OnFinished), Server.CheatAddCristalls);
        // 4 + 1 = 5 crystals, all of them spent, and Talent reaches level 1.
        Assert.True(Upgrade(true).Success);
        // A level-0 hero can learn only the first level.
        Request(new CheatAddGoldContext(1000, OnFinished), Server.CheatAddGold);
        Assert.Equal(ErrorCode.CantUpgradeTalant, Upgrade(false).ErrorCode);

        // One upgrade at a time; finishing it early needs crystals.
        Assert.True(Upgrade(false, HeroStats.TalantId.Passive2).Success);
        // Passive2 is running, so a second upgrade is refused.
        Assert.Equal(ErrorCode.CantUpgradeTalant, Upgrade(false, HeroStats.TalantId.Passive4).ErrorCode);
        // Talent is not the talent being upgraded.
        Assert.Equal(ErrorCode.CantUpgradeTalant, Finish().ErrorCode);
        // Finishing Passive2 early needs crystals, and the balance is 0.
        Assert.Equal(ErrorCode.NotEnoughCrystals, Finish(HeroStats.TalantId.Passive2).ErrorCode);

        // 50 + 1000 − 100 for the Passive2 upgrade.
        Assert.Equal(950, Player.Gold);
        Assert.Equal(0, Player.Crystals);
        Assert.Equal(1, Hero.TalantLevel(Talent));
        Assert.Equal(0, Hero.TalantLevel(HeroStats.TalantId.Passive2));
        Assert.Equal(0, Hero.TalantLevel(HeroStats.TalantId.Passive4));
    }

    [Fact]
    public void ATalentStopsAtItsThirdLevel()
    {
        // Levels cost 5, 10 and 20 crystals, so 20 are left for the refused fourth level.
        NewViking(crystals: 5 + 10 + 20 + 20);
        AddExperience(250);
        for (int level = 1; level <= 3; level++)
        {
            Assert.True(Upgrade(true).Success);
            Assert.Equal(level, Hero.TalantLevel(Talent));
        }

        Assert.Equal(ErrorCode.CantUpgradeTalant, Upgrade(true).ErrorCode);
        // The refused upgrade charged nothing.
        Assert.Equal(20, Player.Crystals);
    }
}
