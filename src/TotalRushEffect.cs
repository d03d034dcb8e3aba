/// <summary>
/// Looping effect type with no members of its own, given as the visual of the yeti's total-rush
/// status.
/// </summary>
public class TotalRushEffect : LoopEffect
{
}
