/*
 * Counts a frost trap down from its launch parameters and slows the heroes around it when the time
 * runs out. InitializeInternal copies the parameters and arms the trap, and Update spends the
 * countdown frame by frame. Both the countdown and Abort end in Finish, which disarms the trap,
 * tells the sending shaman and reports the effect done.
 */
using UnityEngine;

namespace Gameplay.Scripts.EffectManager
{
    /// <summary>
    /// Frost trap the shaman puts under a hero: after TimeToExplode seconds it bursts and slows
    /// every living hero within Radius. Abort takes it away before that. Either way the shaman is
    /// told the trap is gone.
    /// </summary>
    public class ShamanFrostTrapEffect : EffectPlayerBase
    {
        public class ShamanEffectParams : EffectParamsBase
        {
            public readonly ShamanEnemyController Sender;
            public readonly float Radius;
            public readonly float TimeToExplode;
            public readonly float StatusTime;
            public readonly float SpeedPenalty;
            public readonly float AttackPenalty;

            public ShamanEffectParams(ShamanEnemyController sender, float radius, float timeToExplode, float statusTime,
                                      float speedPenalty, float attackPenalty)
            {
                Sender = sender;
                Radius = radius;
                TimeToExplode = timeToExplode;
                StatusTime = statusTime;
                SpeedPenalty = speedPenalty;
                AttackPenalty = attackPenalty;
            }
        }

        public SlowdownStatusEffect SlowdownEffect;

        private ShamanEffectParams parametrs;
        private float timeToExplode;
        private bool armed;

        public override void AddToCache()
        {
            base.AddToCache();
            // Registers the slowdown prefab alongside the trap's own, since Explode hands it to
            // every status it attaches.
            SlowdownEffect.AddToCache();
        }

        protected override void InitializeInternal(EffectParamsBase prms)
        {
            parametrs = (ShamanEffectParams)prms;
            // The countdown is a separate field because the parameters are readonly and can't be
            // decreased.
            timeToExplode = parametrs.TimeToExplode;
            armed = true;
        }

        public void Abort()
        {
            // Does nothing once the trap has burst or been aborted, so the shaman is told only
            // once.
            if (armed)
            {
                Finish();
            }
        }

        protected void Update()
        {
            if (!armed)
                return;

            timeToExplode -= Time.deltaTime;
            if (timeToExplode <= 0f)
            {
                Explode();
                Finish();
            }
        }

        private void Explode()
        {
            // Comparing squares avoids a square root per hero: Radius 3 gives 9, so a hero 2.5
            // away (6.25) is slowed and one 3.2 away (10.24) is not.
            var radiusSq = parametrs.Radius * parametrs.Radius;
            foreach (var hero in GameLoader.Game.AllHeroes)
            {
                if (hero && !hero.IsDead() && (hero.Position - transform.position).sqrMagnitude <= radiusSq)
                {
                    hero.StatusesContainer.AttachStatus(new SlowdownStatus(hero.transform, SlowdownEffect,
                        parametrs.StatusTime, parametrs.SpeedPenalty, parametrs.AttackPenalty));
                }
            }
        }

        private void Finish()
        {
            // Cleared first, so that Update stops counting and a later Abort does nothing.
            armed = false;
            if (parametrs.Sender)
            {
                parametrs.Sender.OnFrostTrapEffectDone();
            }
            onEffectDone();
        }
    }
}
