/// <summary>
/// A campaign mission on the tier map; choosing it opens the mission details popup.
/// </summary>
public class StoryMission : MissionBase
{
}
