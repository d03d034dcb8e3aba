/*
 * Completes the active hero's timed talent upgrade once its remaining time reaches 0, then saves.
 * With no upgrade running, or time still left, it changes nothing and still reports success.
 */
using System.Collections;

namespace ConnectionLayer.ConnectionLocal
{
    public class RefreshUpgradingTalantHandler : CoroutineHandler<Connection.ConnectionHandlerContext>
    {
        protected override IEnumerator Process(Connection.ConnectionHandlerContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            if (PlayerInfo.ActiveHero.UpgradingTalantId != HeroStats.TalantIdNone && PlayerInfo.ActiveHero.UpgradingTalantRemainingTime() == 0)
            {
                PlayerInfo.ActiveHero.HACK_FinishUpgradingTalant(PlayerInfo.ActiveHero.UpgradingTalantId);
                LocalConnection.SavePlayerLocal();
            }
            context.Success = true;
        }
    }
}
