/// <summary>
/// A poison-type damage-over-time status that drains life. Each tick damages the target by
/// TickDamage × StackCount and heals the sender, cast to HorseflyEnemyController, by the same
/// amount. Start and Stop notify the sender that the sting hit or faded. The status ends early once
/// the sender is destroyed or dead.
/// </summary>
public class DrainLifeStatus : DamageOnTimeStatus
{
    public DrainLifeStatus(BaseUnitController target, BaseUnitController sender, BaseUnitController.DamageType damageType, float tickDuration, float tickDamage, int ticksCount)
        : base(target, sender, damageType, tickDuration, tickDamage, ticksCount)
    { }

    protected override string IconName { get { return "debuff_poison"; } }

    protected override void ApplyDamageTick()
    {
        Target.ReceiveDamage(DamageType, TickDamage * StackCount, false, Sender, BaseUnitController.DamageAttackType.DotDamage);
        ((HorseflyEnemyController)Sender).BloodHeal(TickDamage * StackCount);
    }

    public override bool Update(float deltaTime)
    {
        if (!Sender || Sender.IsDead())
            return true;
        return base.Update(deltaTime);
    }

    public override void Start()
    {
        ((HorseflyEnemyController)Sender).OnStingHit();
        base.Start();
    }

    public override void Stop()
    {
        ((HorseflyEnemyController)Sender).OnStingFade();
        base.Stop();
    }
}
