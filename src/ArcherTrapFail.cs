/// <summary>
/// One-shot trap fail effect that ignores facing through an empty SetDirection.
/// </summary>
public class ArcherTrapFail : OneShotEffect
{
	protected override void SetDirection(bool rightDirection) { }
}
