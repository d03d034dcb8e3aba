/*
 * Exercises the blacksmith requests of the local server: upgrading, disassembling and merging
 * items. Each test inherits a fresh guest login from Game, makes a Viking through NewViking with
 * cheat gold and crystals, and buys shop packs to get items and resources. It then sends one
 * request through Request and checks gold, crystals, resource counts and item levels. Reload reads
 * the player back from what the local server saved, so checks after it prove a change was stored
 * and not only made in memory. NextRollMisses seeds UnityEngine.Random so that a random upgrade
 * outcome repeats on every run.
 */
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;

public class BlacksmithTests : Game
{
    /// <summary>A Viking made active, with the given gold and crystals from the cheat requests.</summary>
    void NewViking(int gold = 0, int crystals = 0)
    {
        // Both setup requests must succeed; the Viking becomes Player.Heroes[0] because a fresh
        // guest has no hero before it.
        Assert.True(Request(new CreateHeroContext("Ragnar", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero).Success);
        Assert.True(Request(new SetActiveHeroContext(Player.Heroes[0].HeroGuid, OnFinished), Server.SetActiveHero).Success);
        // The cheat requests run only for positive amounts and their results are not checked, so a
        // failed cheat would only show up later in a gold or crystal assertion.
        if (gold > 0) Request(new CheatAddGoldContext(gold, OnFinished), Server.CheatAddGold);
        if (crystals > 0) Request(new CheatAddCrystalsContext(crystals, OnFinished), Server.CheatAddCristalls);
    }

    void Buy(string shopItemId)
    {
        Assert.True(Request(new BuyItemContext(shopItemId, OnFinished), Server.BuyItem).Success);
    }

    static InventoryItem Item(string itemId)
    {
        // FirstOrDefault gives null when no stack has the id, which is how the tests see that a
        // disassembled item is gone.
        return PlayerInfo.Inventory.Items.FirstOrDefault(i => i.Data.ItemId == itemId);
    }

    static int Count(string itemId)
    {
        // Adds up the counts of every stack with the id, so split stacks are summed and a missing
        // id gives 0.
        return PlayerInfo.Inventory.Items.Where(i => i.Data.ItemId == itemId).Sum(i => i.Count);
    }

    /// <summary>Loads the player back from what the local server saved.</summary>
    static void Reload()
    {
        // Dropping the player in memory first means every later check reads only the saved state.
        PlayerInfo.HACK_Unload();
        LocalConnection.LoadPlayerLocal();
    }

    UpgradeItemContext Upgrade(InventoryItem item, bool withCrystals)
    {
        // No scroll is used; withCrystals makes the upgrade take crystals instead of gold.
        return Request(new UpgradeItemContext(item.ItemGuid, withCrystals, HeroStats.ScrollTypeNone, OnFinished), Server.UpgradeItem);
    }

    /// <summary>Seeds the engine's random numbers so that the next roll is at least 0.9.</summary>
    static void NextRollMisses()
    {
        int seed = 1;
        // Reading Random.value consumes a roll, so each seed is tried in turn from 1 until its
        // first value is at least 0.9.
        for (UnityEngine.Random.seed = seed; UnityEngine.Random.value < 0.9f; UnityEngine.Random.seed = ++seed) { }
        // The found seed is set again because the loop's own read used up that roll; now the next
        // read repeats it.
        UnityEngine.Random.seed = seed;
    }

    [Fact]
    public void UpgradingAnItemWithGoldSpendsTwoResourcesAndRaisesItsLevel()
    {
        // 800 gold pays the Viking pack (500), the resources pack (100) and the upgrade (200),
        // leaving 0; the pack's 5 common resources drop to 3.
        NewViking(gold: 800);
        Buy("shop_viking_pack");
        Buy("shop_resources_pack");
        var axe = (EquipmentItem)Item("viking_axe");

        var answer = Upgrade(axe, false);

        Assert.True(answer.Success);
        Assert.True(answer.UpgradeSuccess);
        Assert.Equal(800 - 500 - 100 - 200, Player.Gold);
        Assert.Equal(3, Count("res_common"));
        // After the reload, the level and the 3 resources come from saved data, so the upgrade was
        // stored.
        Reload();
        Assert.Equal(1, ((EquipmentItem)Item("viking_axe")).Level);
        Assert.Equal(3, Count("res_common"));
    }

    [Fact]
    public void AMissedGoldUpgradeIsStillPaidButACrystalUpgradeNeverMisses()
    {
        // 1150 gold covers 500 for the pack, 2 × 100 for ten resources, 150 for the first upgrade
        // and 300 for the second, which is meant to miss.
        NewViking(gold: 500 + 200 + 150 + 300, crystals: 10);
        Buy("shop_viking_pack");
        Buy("shop_resources_pack");
        Buy("shop_resources_pack");
        var armor = (EquipmentItem)Item("leather_armor");
        // The first upgrade, to level 1, takes 150 gold and 2 resources, leaving 300 gold and 8
        // resources.
        Assert.True(Upgrade(armor, false).UpgradeSuccess);

        NextRollMisses();
        // At level 1 an upgrade costs 300 gold and 3 resources; the test expects a roll of 0.9 or
        // more to fail it, yet the request succeeds, everything is spent and the level stays 1.
        var answer = Upgrade(armor, false);
        Assert.True(answer.Success);
        Assert.False(answer.UpgradeSuccess);
        Assert.Equal(1, armor.Level);
        Assert.Equal(0, Player.Gold);
        Assert.Equal(5, Count("res_common"));

        NextRollMisses();
        // The roll is seeded to miss again, but paying with crystals still raises the level: all
        // 10 crystals and 3 more resources go, and gold is untouched.
        Assert.True(Upgrade(armor, true).UpgradeSuccess);
        Assert.Equal(2, armor.Level);
        Assert.Equal(0, Player.Crystals);
        Assert.Equal(0, Player.Gold);
        Assert.Equal(2, Count("res_common"));
    }

    [Fact]
    public void UpgradingAnEquippedItemRaisesTheHerosStats()
    {
        // The axe is equipped in the Arms slot so that its upgrade must show in the hero's
        // AttackPower, read before and after.
        NewViking(gold: 800);
        Buy("shop_viking_pack");
        Buy("shop_resources_pack");
        var axe = (EquipmentItem)Item("viking_axe");
        Assert.True(Request(new EquipItemContext(EquipmentSlot.SlotType.Arms, axe.ItemGuid, OnFinished), Server.EquipItem).Success);
        float attack = PlayerInfo.ActiveHero.StatValue(StatsDB.StatId.AttackPower);

        Assert.True(Upgrade(axe, false).UpgradeSuccess);

        // Reading the level through the slot checks that the hero sees the upgraded item.
        Assert.Equal(1, PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms).Level);
        Assert.True(PlayerInfo.ActiveHero.StatValue(StatsDB.StatId.AttackPower) > attack);
    }

    [Fact]
    public void AnUpgradeThatCannotBePaidOrFindsNoItemChangesNothing()
    {
        // 700 gold less the 500 pack leaves 200, enough for the 150 price, so the first refusal
        // comes from the missing resources alone.
        NewViking(gold: 700);
        Buy("shop_viking_pack");
        var armor = (EquipmentItem)Item("leather_armor");

        // Gold for a Good item (150) but no resources.
        Assert.Equal(ErrorCode.CantUpgradeItem, Upgrade(armor, false).ErrorCode);
        Buy("shop_resources_pack");
        // Resources, but 100 gold and no crystals.
        Assert.Equal(ErrorCode.CantUpgradeItem, Upgrade(armor, false).ErrorCode);
        Assert.Equal(ErrorCode.CantUpgradeItem, Upgrade(armor, true).ErrorCode);
        // A resource is not equipment; an unknown guid is no item.
        Assert.Equal(ErrorCode.UnknownId, Upgrade(Item("res_common"), false).ErrorCode);
        Assert.Equal(ErrorCode.UnknownId, Request(new UpgradeItemContext(9999, false, HeroStats.ScrollTypeNone, OnFinished), Server.UpgradeItem).ErrorCode);

        // None of the refused requests changed anything: the level stays 0, the 5 resources remain
        // and 100 gold is left after the two purchases.
        Assert.Equal(0, armor.Level);
        Assert.Equal(5, Count("res_common"));
        Assert.Equal(100, Player.Gold);
    }

    [Fact]
    public void ResourcesPastTheBoughtSlotsAreNeitherCountedNorSpent()
    {
        // 2350 gold buys four Viking packs (2000) and one resources pack (100), leaving 250,
        // enough for the 200 upgrade.
        NewViking(gold: 4 * 500 + 100 + 200 + 50, crystals: 1);
        for (int i = 0; i < 4; i++) Buy("shop_viking_pack");
        Buy("shop_resources_pack");
        // Nine occupied slots; the test relies on the resource stack from the last purchase lying
        // past the slots already bought.
        Assert.Equal(9, PlayerInfo.Inventory.OccupiedSlotsCount);
        var axe = (EquipmentItem)Item("viking_axe");

        // Both requests fail as if the 5 resources were absent, and no gold is taken (250 stays).
        Assert.Equal(ErrorCode.CantUpgradeItem, Upgrade(axe, false).ErrorCode);
        Assert.Equal(ErrorCode.NotEnoughResources, Request(new MergeResourcesContext(ItemsDB.Rarity.Common, OnFinished), Server.MergeResources).ErrorCode);
        Assert.Equal(250, Player.Gold);

        // Buying more inventory slots brings the resource stack inside them; the upgrade then
        // spends 2 of its 5 resources, leaving 3.
        Assert.True(Request(new ConnectionHandlerContext(OnFinished), Server.BuyInventorySlots).Success);
        Assert.True(Upgrade(axe, false).UpgradeSuccess);
        Assert.Equal(3, Count("res_common"));
    }

    [Fact]
    public void DisassemblingGivesTheFirstOfThreeSacksAndTheExtraSackTheSecondForCrystals()
    {
        // The 500 gold goes on the pack, so gold starts at 0 and the crystals at 5, which is what
        // the extra sack later costs.
        NewViking(gold: 500, crystals: 5);
        Buy("shop_viking_pack");
        var armor = Item("leather_armor");

        var answer = Request(new DisassembleItemContext(armor.ItemGuid, OnFinished), Server.DisassembleItem);

        Assert.True(answer.Success);
        // The three sacks may come in any order, so their ids are sorted before comparing, and the
        // later checks branch on which id the first and second sacks hold.
        Assert.Equal(new[] { "res_good", "reward_crystals", "reward_gold" }, answer.RewardsSacks.Select(s => s.ItemId).OrderBy(id => id));
        Assert.All(answer.RewardsSacks, s => Assert.True(s.Count > 0));
        Assert.Null(Item("leather_armor"));
        // DisassembleItem grants only the first sack: each balance grows by that sack's count if
        // its id matches and stays put otherwise.
        var first = answer.RewardsSacks[0];
        Assert.Equal(first.ItemId == "res_good" ? first.Count : 0, Count("res_good"));
        Assert.Equal(first.ItemId == "reward_gold" ? first.Count : 0, Player.Gold);
        Assert.Equal(5 + (first.ItemId == "reward_crystals" ? first.Count : 0), Player.Crystals);

        int gold = Player.Gold, crystals = Player.Crystals, res = Count("res_good");
        // The extra sack is bought with the guid from the disassembly answer and grants the second
        // sack; totals are compared with the values taken just before.
        Assert.True(Request(new DissassembleItemExtraSuckContext(answer.DisassembleGuid, OnFinished), Server.DissassembleItemExtraSuck).Success);

        var second = answer.RewardsSacks[1];
        Assert.Equal(res + (second.ItemId == "res_good" ? second.Count : 0), Count("res_good"));
        Assert.Equal(gold + (second.ItemId == "reward_gold" ? second.Count : 0), Player.Gold);
        // Crystals fall by the 5 the extra sack costs, plus the second sack's count when it holds
        // crystals.
        Assert.Equal(crystals - 5 + (second.ItemId == "reward_crystals" ? second.Count : 0), Player.Crystals);
        // Reloading shows that both the crystal change and the removal of the armor were saved.
        Reload();
        Assert.Equal(crystals - 5 + (second.ItemId == "reward_crystals" ? second.Count : 0), Player.Crystals);
        Assert.Null(Item("leather_armor"));
    }

    [Fact]
    public void DisassemblyRefusesEquippedOrUnknownItemsAndTheExtraSackIsPaidForAndGivenOnce()
    {
        NewViking(gold: 1000);
        Buy("shop_viking_pack");
        var axe = Item("viking_axe");
        var armor = Item("leather_armor");
        // The axe is equipped so that disassembling it can be refused.
        Assert.True(Request(new EquipItemContext(EquipmentSlot.SlotType.Arms, axe.ItemGuid, OnFinished), Server.EquipItem).Success);

        // An equipped item, a resource and an unknown guid cannot be disassembled.
        Assert.Equal(ErrorCode.UnknownId, Request(new DisassembleItemContext(axe.ItemGuid, OnFinished), Server.DisassembleItem).ErrorCode);
        // Assert.Same shows that the refused request left the very same axe object in the slot.
        Assert.Same(axe, PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms));
        Buy("shop_resources_pack");
        Assert.Equal(ErrorCode.UnknownId, Request(new DisassembleItemContext(Item("res_common").ItemGuid, OnFinished), Server.DisassembleItem).ErrorCode);
        Assert.Equal(ErrorCode.UnknownId, Request(new DisassembleItemContext(9999, OnFinished), Server.DisassembleItem).ErrorCode);

        var answer = Request(new DisassembleItemContext(armor.ItemGuid, OnFinished), Server.DisassembleItem);
        Assert.True(answer.Success);
        // The extra sack is keyed by the guid from a disassembly answer, so any other string finds
        // nothing.
        Assert.Equal(ErrorCode.UnknownId, Request(new DissassembleItemExtraSuckContext("other", OnFinished), Server.DissassembleItemExtraSuck).ErrorCode);
        // The first sack gives at most 2 crystals.
        int crystals = Player.Crystals;
        // A refusal takes no crystals, so the balance is unchanged.
        Assert.Equal(ErrorCode.NotEnoughCrystals, Request(new DissassembleItemExtraSuckContext(answer.DisassembleGuid, OnFinished), Server.DissassembleItemExtraSuck).ErrorCode);
        Assert.Equal(crystals, Player.Crystals);
        Request(new CheatAddCrystalsContext(5, OnFinished), Server.CheatAddCristalls);
        Assert.True(Request(new DissassembleItemExtraSuckContext(answer.DisassembleGuid, OnFinished), Server.DissassembleItemExtraSuck).Success);
        // Once paid for, the same guid finds nothing: each disassembly's extra sack can be taken
        // only once.
        Assert.Equal(ErrorCode.UnknownId, Request(new DissassembleItemExtraSuckContext(answer.DisassembleGuid, OnFinished), Server.DissassembleItemExtraSuck).ErrorCode);
    }

    [Fact]
    public void MergingTurnsThreeResourcesAndGoldIntoOneOfTheNextRarity()
    {
        // 150 gold: 100 for the resources pack and 50 for the merge, leaving 0.
        NewViking(gold: 150);
        Buy("shop_resources_pack");

        // Merging Common takes 3 of the 5 common resources and gives 1 Good one, so 2 remain.
        Assert.True(Request(new MergeResourcesContext(ItemsDB.Rarity.Common, OnFinished), Server.MergeResources).Success);

        Assert.Equal(0, Player.Gold);
        Assert.Equal(2, Count("res_common"));
        Assert.Equal(1, Count("res_good"));
        // The reload checks that both resource counts were saved.
        Reload();
        Assert.Equal(2, Count("res_common"));
        Assert.Equal(1, Count("res_good"));
    }

    [Fact]
    public void AMergeWithoutGoldOrResourcesOrANextRarityChangesNothing()
    {
        // 100 gold goes on the resources pack, leaving none for the merge fee.
        NewViking(gold: 100);
        Buy("shop_resources_pack");

        Assert.Equal(ErrorCode.NotEnoughGold, Request(new MergeResourcesContext(ItemsDB.Rarity.Common, OnFinished), Server.MergeResources).ErrorCode);
        Request(new CheatAddGoldContext(1000, OnFinished), Server.CheatAddGold);
        // With gold now available, merging Good fails because the player holds no Good resources.
        Assert.Equal(ErrorCode.NotEnoughResources, Request(new MergeResourcesContext(ItemsDB.Rarity.Good, OnFinished), Server.MergeResources).ErrorCode);
        // Epic gives InternalError; the test treats it as the rarity with no next one to merge
        // into.
        Assert.Equal(ErrorCode.InternalError, Request(new MergeResourcesContext(ItemsDB.Rarity.Epic, OnFinished), Server.MergeResources).ErrorCode);

        // None of the three refusals spent anything: the cheat's 1000 gold and the pack's 5
        // resources are intact.
        Assert.Equal(1000, Player.Gold);
        Assert.Equal(5, Count("res_common"));
    }
}
