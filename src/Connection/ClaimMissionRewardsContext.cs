/*
 * Holds a finished mission's outcome: ids, result, kill count, per-key potion and kill tallies,
 * and a Rewards slot that the constructor leaves empty.
 */
using System.Collections.Generic;

namespace Connection
{
    public class ClaimMissionRewardsContext : ConnectionHandlerContext
    {
        /// <summary>
        /// Unlike the other fields, GameGuid is not readonly, so it can be reassigned after
        /// construction.
        /// </summary>
        public string GameGuid;
        public readonly string MissionId;
        public readonly GameResult Result;
        public readonly int KilledEnemies;
        public readonly Dictionary<string, int> UsedPotions;
        public readonly Dictionary<string, int> KillStats;


        /// <summary>
        /// The constructor never sets this, so it stays null until other code assigns it.
        /// </summary>
        public GameLoader.MissionRewards Rewards;

        public ClaimMissionRewardsContext(string gameGuid, string missionId, GameResult result, Dictionary<string, int> usedPotions, int killedEnemies, Dictionary<string, int> killStats, System.Action<ConnectionHandlerContext> handler)
            : base(handler)
        {
            GameGuid = gameGuid;
            MissionId = missionId;
            Result = result;
            KilledEnemies = killedEnemies;
            // Both dictionaries are copied, so a caller who later clears its own dictionary leaves
            // these entries intact. A null argument throws ArgumentNullException.
            UsedPotions = new Dictionary<string, int>(usedPotions);
            KillStats = new Dictionary<string, int>(killStats);
        }
    }
}
