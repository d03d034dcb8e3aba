/// <summary>
/// Looping effect shown on a slowed unit (SlowdownStatus).
/// </summary>
public class SlowdownStatusEffect : LoopEffect
{
}
