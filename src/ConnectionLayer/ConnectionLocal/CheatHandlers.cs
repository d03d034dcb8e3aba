/*
 * Cheat and purchase handlers that LocalConnection starts as coroutines. Each one first waits out
 * the emulated latency. It then changes PlayerInfo directly, writes the whole player to
 * PlayerPrefs through SavePlayerLocal and marks the context successful. A failure sets an
 * ErrorCode and stops before any change or save. CheatQuestHandler only waits and succeeds.
 */
using System.Collections;
using Connection;
using static GameLoader;
using UnityEngine;

namespace ConnectionLayer.ConnectionLocal
{
    public class CheatAddGoldHandler : CoroutineHandler<CheatAddGoldContext>
    {
        protected override IEnumerator Process(CheatAddGoldContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            Debug.Log("CHEAT: Add Gold (" + context.GoldAmount + ")");
            // The amount is passed as given, so a negative value lowers gold; other handlers
            // charge gold the same way.
            PlayerInfo.Instance.HACK_AddGold(context.GoldAmount);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class CheatAddCristallsHandler : CoroutineHandler<CheatAddCrystalsContext>
    {
        protected override IEnumerator Process(CheatAddCrystalsContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            Debug.Log("CHEAT: Add Cristalls (" + context.CrystalsAmount + ")");
            PlayerInfo.Instance.HACK_AddCrystals(context.CrystalsAmount);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class CheatAddExperienceHandler : CoroutineHandler<CheatAddExperienceContext>
    {
        protected override IEnumerator Process(CheatAddExperienceContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            Debug.Log("CHEAT: Add Experience (" + context.ExperienceAmount + ")");
            // Experience goes to the active hero only, not to the player as a whole.
            PlayerInfo.ActiveHero.HACK_AddExperience(context.ExperienceAmount);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class BuyHeroSlotHandler : CoroutineHandler<BuyHeroSlotContext>
    {
        protected override IEnumerator Process(BuyHeroSlotContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            Debug.Log("CHEAT: Add Hero Slot (new value = " + PlayerInfo.Instance.AvailableHeroesSlotsCount + ")");

            // The check is strict less-than, so a balance equal to the cost passes: with 100
            // crystals and a cost of 100 the slot is bought and the balance becomes 0.
            if (PlayerInfo.Instance.Crystals < StatsDB.HeroSlotCost)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            PlayerInfo.Instance.HACK_AddHeroSlot();
            // The cost is charged by adding its negative. Both changes happen before the single
            // save below.
            PlayerInfo.Instance.HACK_AddCrystals(-StatsDB.HeroSlotCost);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
    public class CheatBuyItemHandler : CoroutineHandler<BuyItemContext>
    {
        protected override IEnumerator Process(BuyItemContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            var shopItemInfo = ItemsDB.GetShopItem(context.ShopItemId);
            // SuitableHeroes is used as a bit mask tested against the active hero's HeroId. A mask
            // of 5 (binary 101) with HeroId 4 gives 4, so buying is allowed. HeroId 2 gives 0, and
            // the request fails with CantBuyItem.
            if ((shopItemInfo.SuitableHeroes & PlayerInfo.ActiveHero.HeroId) == 0)
            {
                context.ErrorCode = ErrorCode.CantBuyItem;
                yield break;
            }
            // No gold or crystals are charged; every reward of the shop item is turned into an
            // inventory item.
            foreach (var reward in shopItemInfo.Rewards)
            {
                var itemInstance = Helpers.CreateRewardItem(reward);
                if (itemInstance != null)
                {
                    PlayerInfo.Inventory.HACK_AddItem(itemInstance);
                }
                else
                {
                    // A reward that yields no item is skipped with a warning, and the purchase
                    // still succeeds with the other rewards.
                    Debug.LogWarning("Failed to create item for reward '" + reward.ItemId + "'");
                }
            }
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class CheatQuestHandler : CoroutineHandler<CheatQuestContext>
    {
        protected override IEnumerator Process(CheatQuestContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            context.Success = true;
        }
    }
}
