/*
 * Extends the shaman's bullet so that a hit which does damage also leaves the hero with an armor
 * decrease. The parameter class carries the decrease's duration and armor factor alongside the
 * bullet's own settings. ApplyDamage reads them back by casting the bullet's parameters, so this
 * bullet has to be played with ShamanBulletDefenceDecreaserParms.
 */
using Gameplay.Scripts.EffectManager;
using UnityEngine;

namespace Gameplay.Scripts.Enemies
{
    /// <summary>
    /// The shaman's special bullet: a hero it damages also gets its armor decreased for a while.
    /// </summary>
    public class ShamanBulletDefenceDecreaser : ShamanBullet
    {
        public class ShamanBulletDefenceDecreaserParms : ShamanBulletEffectParametrs
        {
            public readonly float ArmorDecreaseDuration;
            public readonly float ArmorFactor;

            public ShamanBulletDefenceDecreaserParms(BaseUnitController sender, Vector3 targetPosition, float speed, float damageMin,
                                                     float damageMax, float maxDistance, float explosionRadius,
                                                     float armorDecreaseDuration, float armorFactor)
                : base(sender, targetPosition, speed, damageMin, damageMax, maxDistance, explosionRadius)
            {
                ArmorDecreaseDuration = armorDecreaseDuration;
                ArmorFactor = armorFactor;
            }
        }

        public ArmorDecreaseStatusEffect ArmorDecreaseEffect;

        public override void AddToCache()
        {
            base.AddToCache();
            // Registers the armor decrease prefab alongside the bullet's own, since every status
            // this bullet attaches is given it.
            ArmorDecreaseEffect.AddToCache();
        }

        protected override float ApplyDamage(BaseUnitController target)
        {
            var damage = base.ApplyDamage(target);
            // Gives no status for a hit that did no damage or that killed the hero.
            if (damage > 0f && !target.IsDead())
            {
                var parms = (ShamanBulletDefenceDecreaserParms)effectParams;
                target.StatusesContainer.AttachStatus(new ArmorDecreaseStatus(target.GetPivotForStatusEffect(), ArmorDecreaseEffect,
                    parms.ArmorDecreaseDuration, parms.ArmorFactor));
            }
            return damage;
        }
    }
}
