/*
 * Exercises the hero requests of the local server: name checks, creating, activating and removing
 * heroes, and buying a hero slot. Each test starts from the guest that Game logs in and sends
 * requests through Request. Most results are checked after Reload, which replaces the player in
 * memory with the saved one, so the assertions prove what was stored. Create and SetActive wrap
 * the two most used requests and hand back their contexts for the Success and ErrorCode checks.
 */
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class HeroTests : Game
{
    CreateHeroContext Create(string name, PlayerInfo.HeroId heroId = PlayerInfo.HeroId.Viking)
    {
        return Request(new CreateHeroContext(name, heroId, OnFinished), Server.CreateHero);
    }

    SetActiveHeroContext SetActive(HeroStats hero)
    {
        return Request(new SetActiveHeroContext(hero.HeroGuid, OnFinished), Server.SetActiveHero);
    }

    /// <summary>Drops the player in memory and loads what the last request saved.</summary>
    static void Reload()
    {
        PlayerInfo.HACK_CreateNewPlayer();
        LocalConnection.LoadPlayerLocal();
    }

    [Fact]
    public void CreateHeroAddsANewHeroOfTheChosenClassAndSavesIt()
    {
        Assert.True(Create("Ragnar", PlayerInfo.HeroId.Archer).Success);

        Reload();
        // A fresh guest has no hero, so after the reload the created one must be the only one;
        // creating it does not make it active.
        var hero = Assert.Single(Player.Heroes);
        Assert.Equal("Ragnar", hero.HeroName);
        Assert.Equal(PlayerInfo.HeroId.Archer, hero.HeroId);
        Assert.False(PlayerInfo.HasActiveHero);
        Assert.Equal(30, hero.EnergyPoints);
        Assert.Equal(2, hero.ScrollsCount(HeroStats.ScrollType.PveHealth));
        Assert.Contains("Dungeon_1", hero.CampaignInfo.Dungeons.Keys);
    }

    [Fact]
    public void ANameTooShortOrTakenOrAnUnknownClassCreatesNoHero()
    {
        // Checking a name creates nothing; "ab", two characters, is refused as too short by both
        // the check and creation, while "Ragnar" passes until a hero takes it.
        var check = Request(new CheckHeroNameContext("ab", OnFinished), Server.CheckHeroName);
        Assert.False(check.Success);
        Assert.Equal(ErrorCode.HeroNameTooShort, check.ErrorCode);
        Assert.Equal(ErrorCode.HeroNameTooShort, Create("ab").ErrorCode);
        Assert.True(Request(new CheckHeroNameContext("Ragnar", OnFinished), Server.CheckHeroName).Success);

        Create("Ragnar");
        Assert.Equal(ErrorCode.HeroNameBusy, Request(new CheckHeroNameContext("Ragnar", OnFinished), Server.CheckHeroName).ErrorCode);
        // A taken name is refused whatever the class, and HeroId.None is refused as UnknownId, so
        // only the first Ragnar exists.
        var taken = Create("Ragnar", PlayerInfo.HeroId.Archer);
        Assert.False(taken.Success);
        Assert.Equal(ErrorCode.HeroNameBusy, taken.ErrorCode);
        Assert.Equal(ErrorCode.UnknownId, Create("Nobody", PlayerInfo.HeroId.None).ErrorCode);
        Assert.Single(Player.Heroes);
    }

    [Fact]
    public void SetActiveHeroChoosesTheHeroByItsGuidAndAnUnknownGuidChangesNothing()
    {
        Create("Ragnar");
        Create("Astrid", PlayerInfo.HeroId.Archer);
        // Heroes[1] is Astrid, created second; the guid -5 matches no hero, and the reload shows
        // Astrid is still the saved active hero.
        Assert.True(SetActive(Player.Heroes[1]).Success);

        var unknown = Request(new SetActiveHeroContext(-5, OnFinished), Server.SetActiveHero);
        Assert.Equal(ErrorCode.UnknownId, unknown.ErrorCode);
        Reload();
        Assert.Equal("Astrid", PlayerInfo.ActiveHero.HeroName);
    }

    [Fact]
    public void RemoveHeroDeletesItAndKeepsTheActiveHeroActive()
    {
        Create("Ragnar");
        Create("Astrid", PlayerInfo.HeroId.Archer);
        Create("Bjorn");
        // Ragnar is kept before the removal because the list shifts: Astrid moves from index 1 to
        // 0 and must still be the active hero.
        var ragnar = Player.Heroes[0];
        SetActive(Player.Heroes[1]);

        Assert.True(Request(new RemoveHeroContext(ragnar.HeroGuid, OnFinished), Server.RemoveHero).Success);
        Reload();
        Assert.Equal(new[] { "Astrid", "Bjorn" }, Player.Heroes.ConvertAll(h => h.HeroName));
        Assert.Equal("Astrid", PlayerInfo.ActiveHero.HeroName);

        // Removing the same guid again finds nothing, and the count stays 2.
        var again = Request(new RemoveHeroContext(ragnar.HeroGuid, OnFinished), Server.RemoveHero);
        Assert.Equal(ErrorCode.UnknownId, again.ErrorCode);
        Assert.Equal(2, Player.Heroes.Count);
    }

    [Fact]
    public void BuyHeroSlotChargesCrystalsOnceForOneSlot()
    {
        // With no crystals given yet, the purchase is refused and the player keeps 5 hero slots.
        var poor = Request(new BuyHeroSlotContext(OnFinished), Server.BuyHeroSlot);
        Assert.Equal(ErrorCode.NotEnoughCrystals, poor.ErrorCode);
        Assert.Equal(5, Player.AvailableHeroesSlotsCount);

        // The crystals are added straight onto Player, without a request.
        Player.HACK_AddCrystals(120);
        var second = new BuyHeroSlotContext(null);
        // The handler sends two purchases back to back, the second with its own context and no
        // callback; the test expects only the first to go through and the second to end in
        // InternalError.
        var first = Request(new BuyHeroSlotContext(OnFinished), context =>
        {
            Server.BuyHeroSlot(context);
            Server.BuyHeroSlot(second);
        });
        Assert.True(first.Success);
        Assert.Equal(ErrorCode.InternalError, second.ErrorCode);
        Reload();
        // After the reload there is one extra slot (5 to 6) and one charge: 120 − 70 = 50
        // crystals.
        Assert.Equal(6, Player.AvailableHeroesSlotsCount);
        Assert.Equal(70, Player.Crystals);
    }
}
