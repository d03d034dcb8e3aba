/*
 * Shop tests on the local server. ShopperGame starts each game with a Viking made active and
 * offers cheats for gold and crystals, a BuyItem request, and Item, which finds the first
 * inventory item with a given id. ShopTests buys packs, boosts and chests, then checks the price
 * charged and what lands in the inventory or on the hero. It also checks the refusals for missing
 * currency, for the other hero's offers and for a purchase started while another runs.
 */
using System.Collections.Generic;
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using UnityEngine;
using Xunit;

/// <summary>A started game whose guest has made a Viking and made it the active hero.</summary>
public abstract class ShopperGame : Game
{
    protected ShopperGame()
    {
        Request(new CreateHeroContext("Hero", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero);
        // Heroes[0] is the hero just created, the only one.
        Request(new SetActiveHeroContext(Player.Heroes[0].HeroGuid, OnFinished), Server.SetActiveHero);
    }

    protected static HeroStats Hero { get { return PlayerInfo.ActiveHero; } }

    protected void AddGold(int gold) { Request(new CheatAddGoldContext(gold, OnFinished), Server.CheatAddGold); }

    protected void AddCrystals(int crystals) { Request(new CheatAddCrystalsContext(crystals, OnFinished), Server.CheatAddCristalls); }

    protected BuyItemContext BuyItem(string shopItemId) { return Request(new BuyItemContext(shopItemId, OnFinished), Server.BuyItem); }

    /// <summary>
    /// Returns null when no item has the id, which the chest test uses to show that the chest is
    /// gone.
    /// </summary>
    protected InventoryItem Item(string itemId) { return PlayerInfo.Inventory.Items.FirstOrDefault(i => i.Data.ItemId == itemId); }
}

public class ShopTests : ShopperGame
{
    BuyBoostsContext BuyBoosts(params HeroStats.ScrollType[] boosts)
    {
        return Request(new BuyBoostsContext(new HashSet<HeroStats.ScrollType>(boosts), null, OnFinished), Server.BuyBoosts);
    }

    [Fact]
    public void BuyingAPackChargesItsPriceAndPutsItsItemsInTheInventory()
    {
        AddGold(600);
        Assert.True(BuyItem("shop_viking_pack").Success);

        // 600 − 500 leaves 100, so the pack costs 500 gold.
        Assert.Equal(100, Player.Gold);
        Assert.Equal(ItemsDB.Rarity.Magic, ((EquipmentItem)Item("viking_axe")).Rarity);
        Assert.Equal(ItemsDB.Rarity.Good, ((EquipmentItem)Item("leather_armor")).Rarity);
    }

    [Fact]
    public void AnOfferIsRefusedForWantOfCurrencyOrForTheOtherHero()
    {
        Assert.Equal(ErrorCode.NotEnoughGold, BuyItem("shop_viking_pack").ErrorCode);
        Assert.Equal(ErrorCode.NotEnoughCrystals, BuyItem("shop_gold_pack").ErrorCode);
        AddGold(500);
        // Even with enough gold, shop_archer_pack is refused because the active hero is a Viking.
        Assert.Equal(ErrorCode.CantBuyItem, BuyItem("shop_archer_pack").ErrorCode);

        Assert.Equal(500, Player.Gold);
        Assert.Equal(0, Player.Crystals);
        // None of the refusals charged or added anything.
        Assert.Empty(PlayerInfo.Inventory.Items);
    }

    [Fact]
    public void ASecondPurchaseWhileOneRunsIsRefusedAndNotCharged()
    {
        AddGold(150);
        var first = new BuyItemContext("shop_resources_pack", OnFinished);
        var second = new BuyItemContext("shop_resources_pack", null);
        // The second BuyItem is called while the first is still running and fails at once with
        // InternalError.
        Server.BuyItem(first);
        Server.BuyItem(second);
        Assert.Equal(ErrorCode.InternalError, second.ErrorCode);

        // The no-op handler sends nothing again; Request only waits for the first purchase to
        // finish.
        Request(first, c => { });
        Assert.True(first.Success);
        // Only the first purchase was charged: 150 − 100 = 50, and it gave 5 res_common.
        Assert.Equal(50, Player.Gold);
        Assert.Equal(5, Item("res_common").Count);
    }

    [Fact]
    public void BoostsSpendTheHerosScrollsFirstThenCurrencyAndTheSpendingIsSaved()
    {
        AddGold(100);
        Assert.True(BuyBoosts(HeroStats.ScrollType.PveHealth, HeroStats.ScrollType.PveCrit).Success);
        Assert.True(BuyBoosts(HeroStats.ScrollType.PveHealth).Success);
        // Two PveHealth uses and one PveCrit use leave 0 and 1 scrolls, with no gold spent, so
        // scrolls are used before currency.
        Assert.Equal(0, Hero.ScrollsCount(HeroStats.ScrollType.PveHealth));
        Assert.Equal(1, Hero.ScrollsCount(HeroStats.ScrollType.PveCrit));
        Assert.Equal(100, Player.Gold);

        Assert.True(BuyBoosts(HeroStats.ScrollType.PveHealth).Success);
        // With no PveHealth scrolls left, the boost costs all 100 gold.
        Assert.Equal(0, Player.Gold);
        Assert.Equal(ErrorCode.NotEnoughGold, BuyBoosts(HeroStats.ScrollType.PveHealth).ErrorCode);

        // LoadPlayerLocal reads back the saved player, so the spent gold and scrolls are checked
        // as saved.
        LocalConnection.LoadPlayerLocal();
        Assert.Equal(0, Player.Gold);
        Assert.Equal(1, PlayerInfo.Instance.Heroes[0].ScrollsCount(HeroStats.ScrollType.PveCrit));
    }

    [Fact]
    public void AFreeBoostCostsNothingAndABoostWithoutAPriceOrCrystalsIsRefused()
    {
        Hero.FreeBoost = HeroStats.ScrollType.PveDefence;
        Assert.True(BuyBoosts(HeroStats.ScrollType.PveDefence).Success);
        // The matching FreeBoost is used instead of a scroll, so PveDefence stays at 2 and
        // FreeBoost is cleared.
        Assert.Equal(2, Hero.ScrollsCount(HeroStats.ScrollType.PveDefence));
        Assert.Equal(HeroStats.ScrollTypeNone, Hero.FreeBoost);

        Hero.HACK_AddBoostScrolls(HeroStats.ScrollType.PveCrit, -2);
        // Removing both PveCrit scrolls forces a crystal purchase, and this player has no
        // crystals.
        Assert.Equal(ErrorCode.NotEnoughCrystals, BuyBoosts(HeroStats.ScrollType.PveCrit).ErrorCode);
        // No price row for PvP boosts: once the scrolls are gone they cannot be bought.
        Hero.HACK_AddBoostScrolls(HeroStats.ScrollType.PvpAttack, -2);
        var pvp = BuyBoosts(HeroStats.ScrollType.PvpAttack);
        Assert.False(pvp.Success);
    }

    [Fact]
    public void ABoughtChestOpensIntoItsRewardsAndIsGone()
    {
        AddGold(300);
        BuyItem("shop_chest_wooden");
        BuyItem("shop_resources_pack");
        var chest = Item("chest_wooden");
        var resources = Item("res_common");
        int resourceCount = resources.Count;
        // 300 gold pays for both, leaving 0. The resources pack costs 100, so the chest costs 200.
        Assert.Equal(0, Player.Gold);

        var open = Request(new OpenChestContext(chest.ItemGuid, OnFinished), Server.OpenChest);
        Assert.True(open.Success);
        Assert.InRange(open.RewardItems.Count, 2, 3);
        Assert.Null(Item("chest_wooden"));
        // Gold rewards go to the purse: Player.Gold, which was 0 before opening, equals the sum of
        // the reward_gold counts.
        Assert.Equal(open.RewardItems.Where(r => r.ItemId == "reward_gold").Sum(r => r.Count), Player.Gold);
        foreach (var reward in open.RewardItems.Where(r => r.ItemId != "reward_gold"))
            Assert.NotNull(Item(reward.ItemId));
        var boots = Item("leather_boots") as EquipmentItem;
        // Boots are checked only if the chest dropped them.
        if (boots != null) Assert.InRange(boots.Rarity, ItemsDB.Rarity.Good, ItemsDB.Rarity.Magic);

        // Opening the chest a second time and opening a non-chest item both answer UnknownId.
        // res_common may have grown from the chest's rewards but must not shrink.
        Assert.Equal(ErrorCode.UnknownId, Request(new OpenChestContext(chest.ItemGuid, OnFinished), Server.OpenChest).ErrorCode);
        Assert.Equal(ErrorCode.UnknownId, Request(new OpenChestContext(resources.ItemGuid, OnFinished), Server.OpenChest).ErrorCode);
        Assert.True(Item("res_common").Count >= resourceCount);
    }
}
