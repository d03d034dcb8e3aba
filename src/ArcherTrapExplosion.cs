/// <summary>
/// One-shot trap explosion effect that ignores facing through an empty SetDirection.
/// </summary>
public class ArcherTrapExplosion : OneShotEffect
{
	protected override void SetDirection(bool rightDirection) { }
}
