/// <summary>
/// Base of the bosses. A boss can make itself immune to damage for a stage of its fight (IsImmune)
/// and checks its reach for a hit frame with CanAttackTarget().
/// </summary>
public abstract class BaseBossController : BaseEnemyController
{
    public bool IsImmune { get; protected set; }

    public override bool isInvulnerable()
    {
        return IsImmune || base.isInvulnerable();
    }

    /// <summary>
    /// The target is alive, attackable, in reach and in front.
    /// </summary>
    protected bool CanAttackTarget()
    {
        return CanAttackTarget(true);
    }
}
