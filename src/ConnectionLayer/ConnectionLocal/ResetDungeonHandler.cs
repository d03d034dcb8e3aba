/*
 * Resets one dungeon of the active hero, either early for crystals or for free once it has
 * collapsed, then saves.
 */
using System.Collections;
using Connection;

namespace ConnectionLayer.ConnectionLocal
{
    public class ResetDungeonHandler : CoroutineHandler<ResetDungeonContext>
    {
        protected override IEnumerator Process(ResetDungeonContext context)
        {
            yield return LocalConnection.EmulateConnectionLatency();
            // A dungeon the hero has no record of is first added at level 0, so it can be reset
            // like any other.
            if (!PlayerInfo.ActiveHero.CampaignInfo.Dungeons.ContainsKey(context.DungeonId))
            {
                PlayerInfo.ActiveHero.CampaignInfo.Dungeons.Add(context.DungeonId, DungeonInstance.HACK_CreateDungeonInstance(context.DungeonId, 0));
            }
            var dungeon = PlayerInfo.ActiveHero.CampaignInfo.Dungeons[context.DungeonId];
            // The dungeon is updated before the cost and the collapse check read its state.
            dungeon.HACK_Update();
            if (context.InstantReset)
            {
                // The early reset price comes from the entry for the dungeon's current level, so
                // it depends on that level.
                int cost = dungeon.DungeonInfo.Levels[dungeon.Level].EarlyResetCost;
                if (PlayerInfo.Instance.Crystals < cost)
                {
                    context.ErrorCode = ErrorCode.NotEnoughCrystals;
                    yield break;
                }
                PlayerInfo.Instance.HACK_AddCrystals(-cost);
            }
            else
            {
                // A free reset is allowed only for a collapsed dungeon.
                if (dungeon.GetCurrentState() != DungeonInstance.DungeonState.Collapsed)
                {
                    context.ErrorCode = ErrorCode.InternalError;
                    yield break;
                }
            }
            dungeon.HACK_ResetDungeon();
            LocalConnection.SavePlayerLocal();
            context.Success = true;
        }
    }
}
