/// <summary>
/// Victory caption shown when a mission is won; the operation in its parameters ends when the animation reaches its end state.
/// </summary>
public class MissionVictoryTextEffect : AnimatorEffect
{
}
