/// <summary>
/// Countdown before a mission starts; the operation in its parameters ends when the animation reaches its end state.
/// </summary>
public class MissionCountdownEffect : AnimatorEffect
{
}
