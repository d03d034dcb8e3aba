/// <summary>
/// One-shot bullet explosion visual whose SetDirection override does nothing, so facing is ignored.
/// </summary>
public class SludgenBulletExplosionEffect : OneShotEffect {
    protected override void SetDirection(bool rightDirection) { }
}
