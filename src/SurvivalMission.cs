/// <summary>
/// A survival mission on the tier map. MissionId is its easy difficulty; the normal and hard
/// difficulties are missions of their own.
/// </summary>
public class SurvivalMission : MissionBase
{
    public string NormalMissionId;
    public string HardMissionId;
}
