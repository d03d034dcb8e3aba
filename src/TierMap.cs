using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions of one campaign tier, on the root of the tier's missions prefab, with the fog
/// over the map and the bounds of the map camera.
/// </summary>
public class TierMap : MonoBehaviourExt
{
    public TierMapWarFog WarFog;
    public BoxCollider CameraCollider;

    private List<MissionBase> missions;

    /// <summary>
    /// The missions under this object, inactive ones included, in hierarchy order.
    /// </summary>
    private List<MissionBase> Missions
    {
        get
        {
            if (missions == null)
            {
                missions = new List<MissionBase>(GetComponentsInChildren<MissionBase>(true));
            }
            return missions;
        }
    }

    /// <summary>
    /// Null when the mission is not on this tier.
    /// </summary>
    public MissionBase GetMission(string missionId)
    {
        foreach (var mission in Missions)
        {
            if (mission.MissionId == missionId)
            {
                return mission;
            }
        }
        return null;
    }

    /// <summary>
    /// The hero's current campaign mission when it is on this tier; otherwise the last unlocked
    /// story mission of the tier, or null when none is.
    /// </summary>
    public StoryMission getLastUnlockedMission()
    {
        var current = GetMission(PlayerInfo.ActiveHero.CampaignInfo.GetLastCampaignMission(-1)) as StoryMission;
        if (current != null)
        {
            return current;
        }

        StoryMission result = null;
        foreach (var mission in Missions)
        {
            var story = mission as StoryMission;
            if (story != null && story.Avaible)
            {
                result = story;
            }
        }
        return result;
    }
}
