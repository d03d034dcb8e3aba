/// <summary>
/// Defeat caption shown when a mission is lost; the operation in its parameters ends when the animation reaches its end state.
/// </summary>
public class MissionDefeatTextEffect : AnimatorEffect
{
}
