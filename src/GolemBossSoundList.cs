/// <summary>
/// A sound list for the golem boss that adds a clip for the recovery loop.
/// </summary>
public class GolemBossSoundList : EnemySoundsList
{
    public GRAudioClip RecoveryLoop;
}
