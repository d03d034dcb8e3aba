/*
 * Runs a boost purchase against the locally stored player instead of a server. After the simulated
 * latency, each requested boost is paid for in one of three ways: the hero's free boost, one of
 * its scrolls, or gold and crystals from its BoostInfo. Every check happens before anything is
 * deducted, so a failed purchase leaves the balances unchanged. On success, the scrolls are
 * consumed, the free boost is cleared and the player is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Connection;
using static ItemsDB;
using System.Xml.Serialization;
using ConnectionLayer.ConnectionLocal;

namespace ConnectionLayer.ConnectionLocal
{
    public class BuyBoostsHandler : CoroutineHandler<BuyBoostsContext>
    {
        protected override IEnumerator Process(BuyBoostsContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();

            int usedGold = 0;
            int usedCristalls = 0;
            var usedScrolls = new List<HeroStats.ScrollType>();

            // Example: boosts A (the free boost), B (hero holds 2 scrolls) and C (no scrolls, 100
            // gold, 5 crystals) give usedGold 100, usedCristalls 5 and usedScrolls [B].
            foreach (HeroStats.ScrollType boostType in context.Boosts)
            {
                if (PlayerInfo.ActiveHero.FreeBoost == boostType)
                {
                    continue;
                }

                int scrollsCount = PlayerInfo.ActiveHero.ScrollsCount(boostType);

                // Holding any scroll of this type covers the boost, and it is not charged in gold
                // or crystals.
                if (scrollsCount > 0)
                {
                    usedScrolls.Add(boostType);
                    continue;
                }

                BoostInfo info = ItemsDB.GetBoostInfo(boostType); 
                // An unknown boost type ends the coroutine with neither an error code nor Success
                // set.
                if (info == null)
                {
                    yield break;
                }

                usedGold += info.GoldCost;
                usedCristalls += info.CrystalsCost;
            }

            if (PlayerInfo.Instance.Gold < usedGold)
            {
                context.ErrorCode = ErrorCode.NotEnoughGold;
                yield break;
            }

            if (PlayerInfo.Instance.Crystals < usedCristalls)
            {
                context.ErrorCode = ErrorCode.NotEnoughCrystals;
                yield break;
            }

            if (usedGold > 0)
            {
                PlayerInfo.Instance.HACK_AddGold(-usedGold);
            }

            if (usedCristalls > 0)
            {
                PlayerInfo.Instance.HACK_AddCrystals(-usedCristalls);
            }

            // One scroll is removed for each boost entry that was covered by scrolls in the loop
            // above.
            foreach (var scrollType in usedScrolls)
            {
                PlayerInfo.ActiveHero.HACK_AddBoostScrolls(scrollType, -1);
            }

            // The free boost is reset on every successful purchase, whether or not it was among
            // the requested boosts.
            PlayerInfo.ActiveHero.FreeBoost = HeroStats.ScrollTypeNone;

            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
