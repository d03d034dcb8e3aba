/// <summary>
/// One-shot explosion effect that ignores facing through an empty SetDirection.
/// </summary>
public class ArcherHeavyShotExplosionEffect : OneShotEffect
{
	protected override void SetDirection(bool rightDirection) { }
}
