using MainMenu.Maps.Buttons;
using UnityEngine;

/// <summary>
/// A mission placed on a tier map, named by its MissionsDB id. It is available once its parent
/// mission is accomplished and completed once it is accomplished itself.
/// </summary>
public abstract class MissionBase : MonoBehaviourExt, IMissionLogicContainer
{
    [SerializeField]
    private string missionId;

    public string MissionId
    {
        get { return missionId; }
    }

    public MissionsDB.MissionInfo Source
    {
        get { return MissionsDB.Instance.GetMissionInfo(missionId); }
    }

    public virtual bool Avaible
    {
        get { return PlayerInfo.ActiveHero.CampaignInfo.IsUnlocked(missionId); }
    }

    public virtual bool Completed
    {
        get { return PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(missionId); }
    }

    public virtual int TimeToRepeat
    {
        get { return 0; }
    }

    public MissionMapObject GetMissionObject()
    {
        return GetComponent<MissionMapObject>();
    }
}
