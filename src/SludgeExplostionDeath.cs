/*
 * Death explosion that adds a poison status on top of the base explosion damage for each target
 * passed to ApplyDamage. The tick settings travel in its own parameter type.
 */
using UnityEngine;

public class SludgeExplostionDeath : ExplosionEffect {

    SludgeExplostionDeathParametrs parametrs;

    protected override void InitializeInternal(EffectParamsBase prms) {
        base.InitializeInternal(prms);
        // Kept for ApplyDamage, which needs the poison tick values.
        parametrs = (SludgeExplostionDeathParametrs)prms;
    }

    protected override float ApplyDamage(BaseUnitController target) {
        // Poison is attached before the base damage is applied and its result returned.
        target.StatusesContainer.AttachStatus(new PoisonStatus(target, parametrs.Sender, parametrs.TickDuration, parametrs.TickDamage, parametrs.TickCount));
        return base.ApplyDamage(target);
    }

    public class SludgeExplostionDeathParametrs : ExplostionEffectParameters {

        public readonly float TickDuration;
        public readonly float TickDamage;
        public readonly int TickCount;

        public SludgeExplostionDeathParametrs(BaseUnitController sender, bool blastOnEnemies, float explosionRadius,
            float poisonTickDuration, float poisonTickDamage, int poisonTickCount) : base(sender, blastOnEnemies, explosionRadius, 0, 0, BaseUnitController.DamageAttackType.Special2Attack, true) {
            TickDuration = poisonTickDuration;
            TickDamage = poisonTickDamage;
            TickCount = poisonTickCount;
        }
    }
}
