/*
 * Tests the local server's inventory requests: equipping and unequipping gear, putting potions
 * into bottles, selling items and buying inventory slots. The constructor creates a Viking named
 * Ragnar and makes it active. Each test seeds items with Give, sends a request context through
 * Request with a Server method as the handler, and then checks hero and inventory state. Reload
 * rebuilds the player from local storage, so checks made after it show what a request saved, not
 * only what changed in memory.
 */
using System.Linq;
using Connection;
using ConnectionLayer.ConnectionLocal;
using Xunit;
using Slot = EquipmentSlot.SlotType;
using Bottle = EquipmentSlot.PotionSlotType;

public class InventoryTests : Game
{
    /// <summary>
    /// The Viking made in the constructor. Player.Heroes[0] is read before SetActiveHero, while it
    /// is the only hero.
    /// </summary>
    readonly HeroStats hero;

    public InventoryTests()
    {
        Request(new CreateHeroContext("Ragnar", PlayerInfo.HeroId.Viking, OnFinished), Server.CreateHero);
        hero = Player.Heroes[0];
        Request(new SetActiveHeroContext(hero.HeroGuid, OnFinished), Server.SetActiveHero);
    }

    /// <summary>Puts an item in the inventory; each special given raises its rarity a step.</summary>
    static InventoryItem Give(string itemId, int count = 1, params string[] specials)
    {
        // A new item built from its ItemsDB data. The count matters for stacks such as potions.
        // Any special casts the item to EquipmentItem, so specials may only be passed for
        // equipment ids.
        var item = InventoryItem.FromItemData(ItemsDB.GetItemData(itemId));
        item.Count = count;
        foreach (var special in specials)
        {
            ((EquipmentItem)item).Specials.Add(new EquipmentItemSpecialStatModifier(ItemsDB.GetSpecialData(special), 0.5f));
        }
        // Put straight into PlayerInfo.Inventory instead of going through a Server request.
        PlayerInfo.Inventory.HACK_AddItem(item);
        return item;
    }

    static bool InInventory(InventoryItem item)
    {
        // Matches by ItemGuid rather than by reference, so it still finds the item after Reload
        // has built new objects.
        return PlayerInfo.Inventory.Items.Any(i => i.ItemGuid == item.ItemGuid);
    }

    static void Reload()
    {
        // The in-memory player is replaced first, and then LoadPlayerLocal fills it from what the
        // local server saved. Items read afterwards are new objects, which is why the checks after
        // a reload compare ItemGuid instead of using Assert.Same.
        PlayerInfo.HACK_CreateNewPlayer();
        LocalConnection.LoadPlayerLocal();
    }

    EquipItemContext Equip(Slot slot, InventoryItem item)
    {
        return Request(new EquipItemContext(slot, item.ItemGuid, OnFinished), Server.EquipItem);
    }

    EquipPotionContext EquipPotion(string potionId, Bottle slot)
    {
        return Request(new EquipPotionContext(potionId, slot, OnFinished), Server.EquipPotion);
    }

    [Fact]
    public void EquipItemMovesTheItemIntoTheSlotAndTheOldOneBackToTheInventory()
    {
        var axe = Give("viking_axe");
        var betterAxe = Give("viking_axe", 1, "of_power");
        float attack = hero.AttackPoints;

        Assert.True(Equip(Slot.Arms, axe).Success);
        Assert.Same(axe, hero.EquippedItem(Slot.Arms));
        // Equipping moves the item: the axe leaves the inventory list while its own instance sits
        // in the slot.
        Assert.False(InInventory(axe));
        Assert.True(hero.AttackPoints > attack);

        // The gloves' AttackSpeed x1.05, as a Common item at level 0, raises the speed by 5%.
        float speed = hero.StatValue(StatsDB.StatId.AttackSpeed);
        Assert.True(Equip(Slot.Glove, Give("leather_gloves")).Success);
        // Three decimal places absorb float rounding in speed * 1.05.
        Assert.Equal(speed * 1.05f, hero.StatValue(StatsDB.StatId.AttackSpeed), 3);

        // Filling an occupied slot: betterAxe takes the Arms slot and the plain axe goes back to
        // the inventory. Both facts are checked after a reload.
        Assert.True(Equip(Slot.Arms, betterAxe).Success);
        Reload();
        Assert.Equal(betterAxe.ItemGuid, PlayerInfo.ActiveHero.EquippedItem(Slot.Arms).ItemGuid);
        Assert.True(InInventory(axe));
        Assert.False(InInventory(betterAxe));
    }

    [Fact]
    public void EquipItemRefusesAnItemOfTheOtherHeroTheWrongSlotTooHighALevelOrAnUnknownGuid()
    {
        var bow = Give("archer_bow");
        var axe = Give("viking_axe");
        var bigAxe = Give("viking_axe_t2");

        // Each of these refusals returns the same CantEquipItem: a bow meant for another hero, an
        // axe in the Head slot, and a tier-2 axe above a fresh hero's level.
        Assert.Equal(ErrorCode.CantEquipItem, Equip(Slot.Arms, bow).ErrorCode);
        Assert.Equal(ErrorCode.CantEquipItem, Equip(Slot.Head, axe).ErrorCode);
        Assert.Equal(ErrorCode.CantEquipItem, Equip(Slot.Arms, bigAxe).ErrorCode);
        // 999 is a guid that no item has, which answers UnknownId rather than CantEquipItem.
        var unknown = Request(new EquipItemContext(Slot.Arms, 999, OnFinished), Server.EquipItem);
        Assert.Equal(ErrorCode.UnknownId, unknown.ErrorCode);

        Assert.Null(hero.EquippedItem(Slot.Arms));
        Assert.Null(hero.EquippedItem(Slot.Head));
        // All three refused items still occupy their inventory slots.
        Assert.Equal(3, PlayerInfo.Inventory.OccupiedSlotsCount);
    }

    [Fact]
    public void UnequipItemPutsTheItemBackAndRefusesAnItemNotEquipped()
    {
        var helmet = Give("viking_helmet");
        Equip(Slot.Head, helmet);

        Assert.True(Request(new UnequipItemContext(helmet.ItemGuid, OnFinished), Server.UnequipItem).Success);
        Reload();
        Assert.Null(PlayerInfo.ActiveHero.EquippedItem(Slot.Head));
        Assert.True(InInventory(helmet));

        // The helmet is no longer equipped, so a second unequip finds nothing with its guid and
        // answers UnknownId.
        var again = Request(new UnequipItemContext(helmet.ItemGuid, OnFinished), Server.UnequipItem);
        Assert.Equal(ErrorCode.UnknownId, again.ErrorCode);
    }

    [Fact]
    public void EquipPotionPutsThePotionInTheBottleAndMovesItBetweenBottles()
    {
        Give("potion_health_small", 3);
        Give("potion_attack", 2);
        // Bottle2 is filled first, so the later move into it has something to displace.
        EquipPotion("potion_attack", Bottle.Bottle2);

        Assert.True(EquipPotion("potion_health_small", Bottle.Bottle1).Success);
        // The bottle reports the whole stack of three.
        Assert.Equal(3, hero.GetEquippedPotionInfo(Bottle.Bottle1).Count);

        // Putting the health potion into Bottle2 swaps the bottles: it leaves Bottle1, and
        // potion_attack takes Bottle1.
        Assert.True(EquipPotion("potion_health_small", Bottle.Bottle2).Success);
        Reload();
        Assert.Equal("potion_health_small", PlayerInfo.ActiveHero.EquippedPotionId(Bottle.Bottle2));
        Assert.Equal("potion_attack", PlayerInfo.ActiveHero.EquippedPotionId(Bottle.Bottle1));
    }

    [Fact]
    public void EquipPotionRefusesAPotionAboveTheHerosLevelOrAnItemThatIsNoPotion()
    {
        Give("potion_health_big", 1);
        Give("potion_health_small", 1);

        // Both refusals use CantEquipItem: a potion above the level of a fresh hero, and an
        // equipment id sent as a potion.
        Assert.Equal(ErrorCode.CantEquipItem, EquipPotion("potion_health_big", Bottle.Bottle1).ErrorCode);
        Assert.Equal(ErrorCode.CantEquipItem, EquipPotion("viking_axe", Bottle.Bottle1).ErrorCode);
        Assert.Null(hero.EquippedPotionId(Bottle.Bottle1));
    }

    [Fact]
    public void SellItemPaysTheSellCostTimesRarityAndCount()
    {
        var armor = Give("leather_armor", 1, "of_health");
        var potions = Give("potion_health_small", 3);
        // One special raises the plain armor one step to Good, the rarity the sale price is scaled
        // by.
        Assert.Equal(ItemsDB.Rarity.Good, ((EquipmentItem)armor).Rarity);

        Assert.True(Request(new SellItemContext(armor.ItemGuid, OnFinished), Server.SellItem).Success);
        // Gold starts at 0 in this game (the last test checks that), so all 37 comes from the
        // armor.
        Assert.Equal(37, Player.Gold);
        Assert.True(Request(new SellItemContext(potions.ItemGuid, OnFinished), Server.SellItem).Success);
        Reload();
        // The stack of three adds 15 more. After Reload, both the gold and the empty inventory
        // show that both sales were saved.
        Assert.Equal(37 + 15, Player.Gold);
        Assert.Equal(0, PlayerInfo.Inventory.OccupiedSlotsCount);
    }

    [Fact]
    public void SellItemRefusesAnEquippedItemOrAnUnknownGuid()
    {
        var axe = Give("viking_axe");
        Equip(Slot.Arms, axe);

        // An equipped item is not in the inventory list, so selling it answers UnknownId, the same
        // as a guid that does not exist.
        var equipped = Request(new SellItemContext(axe.ItemGuid, OnFinished), Server.SellItem);
        Assert.Equal(ErrorCode.UnknownId, equipped.ErrorCode);
        var unknown = Request(new SellItemContext(999, OnFinished), Server.SellItem);
        Assert.Equal(ErrorCode.UnknownId, unknown.ErrorCode);
        Assert.Same(axe, hero.EquippedItem(Slot.Arms));
        Assert.Equal(0, Player.Gold);
    }

    [Fact]
    public void BuyInventorySlotsChargesACrystalForEightSlotsThatMakeHiddenItemsUsable()
    {
        // Eight belts fill the 8 available slots, so the ninth item, the boots, is kept but cannot
        // be reached, and equipping it answers UnknownId.
        for (int i = 0; i < 8; i++) Give("leather_belt");
        var ninth = Give("leather_boots");
        Assert.Equal(ErrorCode.UnknownId, Equip(Slot.Legs, ninth).ErrorCode);

        var poor = Request(new ConnectionHandlerContext(OnFinished), Server.BuyInventorySlots);
        Assert.Equal(ErrorCode.NotEnoughCrystals, poor.ErrorCode);
        // The refused purchase leaves the slot count at 8.
        Assert.Equal(8, PlayerInfo.Inventory.AvailableSlotsCount);

        // With 3 crystals the purchase costs one (3 → 2) and doubles the slots from 8 to 16.
        Player.HACK_AddCrystals(3);
        Assert.True(Request(new ConnectionHandlerContext(OnFinished), Server.BuyInventorySlots).Success);
        Reload();
        Assert.Equal(16, PlayerInfo.Inventory.AvailableSlotsCount);
        Assert.Equal(2, Player.Crystals);
        // The boots, added last, can be equipped once the slots have grown.
        Assert.True(Equip(Slot.Legs, PlayerInfo.Inventory.Items.Last()).Success);
    }
}
