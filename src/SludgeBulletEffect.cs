/*
 * Sludge projectile that flies in a straight line at a target position fixed at launch. Being
 * explosive, it ends in a physical-damage explosion that plays the BulletExplosion visual.
 */
using UnityEngine;

public class SludgeBulletEffect : LineShellEffect {

    public SludgenBulletExplosionEffect BulletExplosion;

    public override void AddToCache() {
        base.AddToCache();
        // The explosion visual is cached with the bullet because DisplayExplosionDamage plays it.
        BulletExplosion.AddToCache();
    }

    protected override void InitializeInternal(EffectParamsBase prms) {
        base.InitializeInternal(prms);
        // Velocity points from StartPosition to the stored TargetPosition at effectParams.Speed,
        // so the shot does not follow a moving target.
        GetComponent<Rigidbody>().velocity = (((SludgeBulletEffectParametrs)prms).TargetPosition - StartPosition).normalized * effectParams.Speed;
    }

    protected override bool Explosively { get { return true; } }
    protected override BaseUnitController.DamageType GetTypeDamage() {
        return BaseUnitController.DamageType.Physical;
    }
    protected override void DisplayExplosionDamage(Vector3 worldPosition) {
        EffectsManager.PlayEffect(BulletExplosion, transform.position, new OneShotEffect.EffectParams(true));
    }

    public class SludgeBulletEffectParametrs : LineShellEffectParams {
        public readonly Vector3 TargetPosition;

        public SludgeBulletEffectParametrs(BaseUnitController sender, Vector3 targetPostion, float speed, float damageMin, float damageMax, float maxDistance, float explosionRadius) :
            base(sender, true, speed, false, damageMin, damageMax, BaseUnitController.DamageAttackType.BaseAttack, 1, 1.0f, maxDistance, false, explosionRadius) {
            TargetPosition = targetPostion;
        }
    }
}
