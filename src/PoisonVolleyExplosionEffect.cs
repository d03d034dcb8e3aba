/// <summary>
/// Landing blast of one poison volley shell: it damages the heroes it reaches and poisons them.
/// </summary>
public class PoisonVolleyExplosionEffect : ExplosionEffect
{
    public class PoisonVolleyExplosionParametrs : ExplostionEffectParameters
    {
        public readonly float TickDuration;
        public readonly float TickDamage;
        public readonly int TicksCount;

        /// <summary>
        /// Passes the same value as both damage arguments to the base, with the Special2Attack type
        /// and false for the flag before the radius. The poison tick settings are kept here.
        /// </summary>
        public PoisonVolleyExplosionParametrs(BaseUnitController sender, float explosionRadius, float damage, bool rightDirection,
                                              float tickDuration, float tickDamage, int ticksCount)
            : base(sender, false, explosionRadius, damage, damage, BaseUnitController.DamageAttackType.Special2Attack, rightDirection)
        {
            TickDuration = tickDuration;
            TickDamage = tickDamage;
            TicksCount = ticksCount;
        }
    }

    private PoisonVolleyExplosionParametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms)
    {
        // The base sets up its own state first. The cast then keeps the poison settings and throws
        // on any other params type.
        base.InitializeInternal(prms);
        parametrs = (PoisonVolleyExplosionParametrs)prms;
    }

    protected override float ApplyDamage(BaseUnitController target)
    {
        // Each target the base explosion reaches gets a new PoisonStatus built from these tick
        // values. It is attached before the base damage is applied.
        target.StatusesContainer.AttachStatus(new PoisonStatus(target, parametrs.Sender, parametrs.TickDuration, parametrs.TickDamage, parametrs.TicksCount));
        return base.ApplyDamage(target);
    }
}
