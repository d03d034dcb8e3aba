using Gameplay.Scripts.Enemies;

namespace Gameplay.Scripts.EffectManager
{
    /// <summary>
    /// The shaman's effect prefabs, registered with the cache when the holder wakes.
    /// </summary>
    public class ShamanEffects : BaseEffectsHolder
    {
        public ShamanBullet Bullet;
        public ShamanBulletDefenceDecreaser ArmoreDecreaseBullet;
        public ShamanFrostTrapEffect FrostTrap;

        protected override void Awake()
        {
            base.Awake();
            Bullet.AddToCache();
            ArmoreDecreaseBullet.AddToCache();
            FrostTrap.AddToCache();
        }
    }
}
