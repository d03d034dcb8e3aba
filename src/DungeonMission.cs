using System;
using UnityEngine;

/// <summary>
/// A dungeon on the tier map; MissionId is the dungeon id. While the hero's dungeon is being
/// upgraded it can't be entered, and the wait is shown on its button.
/// </summary>
public class DungeonMission : MissionBase
{
    public override int TimeToRepeat
    {
        get
        {
            DungeonInstance dungeon;
            if (!PlayerInfo.ActiveHero.CampaignInfo.Dungeons.TryGetValue(MissionId, out dungeon) || dungeon.GetCurrentState() != DungeonInstance.DungeonState.Upgrading)
            {
                return 0;
            }
            return Mathf.Max(0, Mathf.CeilToInt((float)(dungeon.DungeonUpgradeFinishTime - DateTime.Now).TotalSeconds));
        }
    }
}
