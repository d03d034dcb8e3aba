/// <summary>
/// An invulnerability status that heals its owner at a fixed interval. Start resets the heal timer
/// and makes the owner invulnerable. Stop removes invulnerability only if the owner still exists
/// and is alive. Update heals once for each full delay that has passed, and it does so only while
/// the base status has not finished.
/// </summary>
public class GolemBossRecoveryStatus : InvulnerableStatus
{
    private float RecoveryHealTickDelay;
    private float RecoveryHealTickAmount;
    private float NextHealTickDelay;

    public GolemBossRecoveryStatus(float recoveryHealTickDelay, float recoveryHealTickAmount) : base(-1)
    {
        RecoveryHealTickDelay = recoveryHealTickDelay;
        RecoveryHealTickAmount = recoveryHealTickAmount;
    }
    protected override string StatusTag => "GolemBossRecoveryStatus";

    public override void Start()
    {
        base.Start();
        NextHealTickDelay = RecoveryHealTickDelay;
        Owner.SetInvulnerable(true);
    }

    public override void Stop()
    {
        base.Stop();

        if (Owner && !Owner.IsDead())
        {
            Owner.SetInvulnerable(false);
        }
    }

    override public bool Update(float deltaTime)
    {
        if (base.Update(deltaTime))
        {
            return true;
        }

        NextHealTickDelay -= deltaTime;
        // Catches up on several ticks at once when a frame is long. For example, with a delay of 1
        // and 0.5 s left, a deltaTime of 2.5 gives three heals and leaves 1 s until the next one.
        while (NextHealTickDelay < float.Epsilon)
        {
            Owner.Healing(RecoveryHealTickAmount);
            NextHealTickDelay += RecoveryHealTickDelay;
        }
        return false;
    }
}
