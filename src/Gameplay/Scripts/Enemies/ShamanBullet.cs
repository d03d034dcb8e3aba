using UnityEngine;

namespace Gameplay.Scripts.Enemies
{
    /// <summary>
    /// The shaman's magic bullet: it flies toward where the target stood when it was fired and hits
    /// the first hero it touches.
    /// </summary>
    public class ShamanBullet : LineShellEffect
    {
        public class ShamanBulletEffectParametrs : LineShellEffectParams
        {
            public readonly Vector3 TargetPosition;

            public ShamanBulletEffectParametrs(BaseUnitController sender, Vector3 targetPosition, float speed, float damageMin,
                                               float damageMax, float maxDistance, float explosionRadius)
                : base(sender, targetPosition.x >= sender.Position.x, speed, false, damageMin, damageMax,
                       BaseUnitController.DamageAttackType.BaseAttack, 1, 1f, maxDistance, false, explosionRadius)
            {
                TargetPosition = targetPosition;
            }
        }

        protected override void InitializeInternal(EffectParamsBase prms)
        {
            base.InitializeInternal(prms);
            // Aimed at the target's position when fired; a moving target is not followed.
            GetComponent<Rigidbody>().velocity =
                (((ShamanBulletEffectParametrs)prms).TargetPosition - StartPosition).normalized * effectParams.Speed;
        }

        protected override bool Explosively
        {
            get { return effectParams.ExplosionRadius > 0f; }
        }

        protected override BaseUnitController.DamageType GetTypeDamage()
        {
            return BaseUnitController.DamageType.Magic;
        }
    }
}
