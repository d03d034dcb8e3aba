/*
 * Talent upgrades for the active hero, one at a time. UpgradeTalantHandler either pays crystals
 * and finishes at once, or pays gold and starts a timed upgrade. FinishUpgradingTalantHandler ends
 * the running upgrade early and pays crystals when a finish cost remains.
 */
using System.Collections;
using Connection;

namespace ConnectionLayer.ConnectionLocal
{
    public class UpgradeTalantHandler : CoroutineHandler<UpgradeTalantContext>
    {
        protected override IEnumerator Process(UpgradeTalantContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            // The request is refused while any talent is still upgrading, so each hero has at most
            // one upgrade running.
            if (PlayerInfo.ActiveHero.UpgradingTalantId != HeroStats.TalantIdNone || !PlayerInfo.ActiveHero.CanUpgradeTalant(context.TalantId))
            {
                context.ErrorCode = ErrorCode.CantUpgradeTalant;
                yield break;
            }
            // Currency and price are picked together: an instant upgrade compares the crystal cost
            // with crystals, and a normal one compares the gold cost with gold. For example, an
            // instant cost of 20 with 15 crystals fails with NotEnoughCrystals.
            int upgradeCost = context.InstantUpgrade ? PlayerInfo.ActiveHero.UpgradeTalantCristallsCost(context.TalantId) : PlayerInfo.ActiveHero.UpgradeTalantCost(context.TalantId);
            int currentValue = context.InstantUpgrade ? PlayerInfo.Instance.Crystals : PlayerInfo.Instance.Gold;
            if (upgradeCost > currentValue)
            {
                context.ErrorCode = context.InstantUpgrade ? ErrorCode.NotEnoughCrystals : ErrorCode.NotEnoughGold;
                yield break;
            }
            if (context.InstantUpgrade)
            {
                PlayerInfo.Instance.HACK_AddCrystals(-upgradeCost);
                PlayerInfo.ActiveHero.HACK_FinishUpgradingTalant(context.TalantId);
            }
            else
            {
                PlayerInfo.Instance.HACK_AddGold(-upgradeCost);
                PlayerInfo.ActiveHero.HACK_StartUpgradingTalant(context.TalantId);
            }
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }

    public class FinishUpgradingTalantHandler : CoroutineHandler<FinishUpgradingTalantContext>
    {
        protected override IEnumerator Process(FinishUpgradingTalantContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            // Only the talent currently upgrading can be finished; any other id is refused.
            if (PlayerInfo.ActiveHero.UpgradingTalantId != context.TalantId)
            {
                context.ErrorCode = ErrorCode.CantUpgradeTalant;
                yield break;
            }
            int finishCost = PlayerInfo.ActiveHero.UpgradingTalantFinishCost();
            // A cost of 0 finishes the upgrade for free, with no crystal check.
            if (finishCost > 0)
            {
                if (PlayerInfo.Instance.Crystals < finishCost)
                {
                    context.ErrorCode = ErrorCode.NotEnoughCrystals;
                    yield break;
                }
                PlayerInfo.Instance.HACK_AddCrystals(-finishCost);
            }
            PlayerInfo.ActiveHero.HACK_FinishUpgradingTalant(context.TalantId);
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
