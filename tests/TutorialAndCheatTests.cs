/*
 * Checks the tutorial flag and the cheat requests on a Viking that the constructor creates and
 * makes active before each test. Reload replaces the player with a new one and loads it from local
 * storage, so every assertion after it reads saved state rather than the in-memory changes.
 */
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class TutorialAndCheatTests : Game
{
    public TutorialAndCheatTests()
    {
        // These setup requests are not asserted.
        Request(new CreateHeroContext("Ragnar", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero);
        Request(new SetActiveHeroContext(Player.Heroes[0].HeroGuid, OnFinished), Server.SetActiveHero);
    }

    static void Reload()
    {
        // A new player rather than an unloaded one, so no in-memory state carries over.
        PlayerInfo.HACK_CreateNewPlayer();
        LocalConnection.LoadPlayerLocal();
    }

    BuyItemContext CheatBuy(string shopItemId)
    {
        return Request(new BuyItemContext(shopItemId, OnFinished), Server.CheatBuyItem);
    }

    [Fact]
    public void SetTutorialPassedMarksOnlyThatTutorialAndSavesIt()
    {
        var context = Request(new SetTutorialPassedContext("FirstStart", null, OnFinished), Server.SetTutorialPassed);

        Assert.True(context.Success);
        Reload();
        Assert.True(Player.IsTutorialPassed("FirstStart"));
        // Only the named tutorial is marked.
        Assert.False(Player.IsTutorialPassed("Potion"));
    }

    [Fact]
    public void CheatsAddGoldAndCrystalsAndACheatQuestSucceeds()
    {
        Assert.True(Request(new CheatAddGoldContext(1234, OnFinished), Server.CheatAddGold).Success);
        Assert.True(Request(new CheatAddCrystalsContext(56, OnFinished), Server.CheatAddCristalls).Success);
        Assert.True(Request(new CheatQuestContext("q1", "", OnFinished), Server.CheatQuest).Success);

        Reload();
        Assert.Equal(1234, Player.Gold);
        Assert.Equal(56, Player.Crystals);
    }

    [Fact]
    public void CheatAddExperienceLevelsTheHeroUpAndRefillsItsEnergy()
    {
        Assert.True(Request(new CheatAddExperienceContext(120, OnFinished), Server.CheatAddExperience).Success);

        Reload();
        var hero = PlayerInfo.ActiveHero;
        Assert.Equal(120, hero.Experience);
        // 120 experience raises the hero from level 0 to level 1.
        Assert.Equal(1, hero.Level);
        Assert.Equal(31, hero.EnergyPoints);
    }

    [Fact]
    public void CheatBuyItemGrantsTheOfferWithoutCharging()
    {
        Assert.True(CheatBuy("shop_starter_pack").Success);
        Assert.True(CheatBuy("shop_viking_pack").Success);

        Reload();
        // The hero starts with no gold or crystals, so these amounts come only from the two packs.
        Assert.Equal(500, Player.Gold);
        Assert.Equal(50, Player.Crystals);
        // Sorted, so the comparison does not depend on the order the packs granted their items.
        var ids = PlayerInfo.Inventory.Items.Select(i => i.Data.ItemId).OrderBy(id => id);
        Assert.Equal(new[] { "chest_wooden", "leather_armor", "viking_axe" }, ids);
    }

    [Fact]
    public void CheatBuyItemRefusesTheOtherHerosOffer()
    {
        Assert.Equal(ErrorCode.CantBuyItem, CheatBuy("shop_archer_pack").ErrorCode);
        // The refused offer granted no item.
        Assert.Equal(0, PlayerInfo.Inventory.OccupiedSlotsCount);
    }
}
