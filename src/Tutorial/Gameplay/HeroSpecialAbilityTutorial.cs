/*
 * Teaches the hero's second special ability. After the current wave is cleared and skills are
 * ready, it spawns a ring of reward-excluded trolls around the player, nearly freezes time and
 * waits for a Special2 press or a skip; Special2 is fired in either case. The timeScale field
 * carries the saved speed from the freeze to its restore. After three seconds of scaled time every
 * surviving troll takes a huge hit, the tutorial is finished and waves are allowed again.
 */
using System.Linq;
using Common.States;
using UnityEngine;

namespace Tutorial.Gameplay
{
    public class HeroSpecialAbilityTutorial : TutorialStateBase<GamePlayTutorial, GameTutorial>
    {
        public HeroSpecialAbilityTutorial(GamePlayTutorial context)
            : base(context)
        {
        }

        /// <summary>
        /// Time scale saved just before the freeze and restored once the prompt is answered.
        /// </summary>
        private float timeScale;

        public override System.Collections.IEnumerator DoWork()
        {
            GameLoader.Game.EnemySpawner.StartNextWave();
            yield return CoroutineContinue;

            yield return WaitCondition.While(() => GameLoader.Game.AllEnemies.Count != 0);

            GameLoader.Game.UI.HUD.Gamepad.Disable = true;

            // Attacks stay blocked while the ring is built and are released after the prompt; the
            // next wait lasts until CanUseSkills returns true.
            GameLoader.Game.SpawnedPlayer.ForceBlockAttack = true;
            yield return CoroutineContinue;
            yield return WaitCondition.While(() => !GameLoader.Game.SpawnedPlayer.CanUseSkills());

            // теперь создаем мобов
            #region Mob_Logic
            MissionsDB.PackMember trollPack = new MissionsDB.PackMember
            {
                EnemyId = "Troll",
                Level = 0,//0 из-за того что таймботб
                SkinName = "skin1",
                SpawnDelaySeconds = 0f
            };
            GameLoader.Instance.LoadEnemyPrefab(trollPack.EnemyId);
            float distance = 1.5f;
            float startAngle = 90f;
            float step = 360f / Context.CountMobsForJugger;

            // Holds only the trolls spawned here, so the later cleanup ignores any other enemy.
            var enemies = new System.Collections.Generic.List<BaseEnemyController>();

            for (int i = 0; i < Context.CountMobsForJugger; i++)
            {
                float angle = startAngle + i * step;
                var direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
                Vector3 deviation = GameLoader.Game.SpawnedPlayer.Position + direction * distance;
                var enemy = GameLoader.Game.EnemySpawner.SpawnEnemy(trollPack, null, deviation);
                enemy.ExcludedFromRewards = true;
                enemies.Add(enemy);
            }
            #endregion


            // The skip button hidden in Start is shown now, and four steps pass before the freeze.
            Context.SkipTutorialButton.gameObject.SetActive(true);
            yield return CoroutineContinue;
            yield return CoroutineContinue;
            yield return CoroutineContinue;
            yield return CoroutineContinue;

            timeScale = Time.timeScale;
            // float.Epsilon keeps the scale above zero while all but stopping play; Special2
            // cooldown is skipped so the button is usable at once.
            Time.timeScale = float.Epsilon;
            SwitchMask(Mask.Special2Button, true);
            SwitchMask(Mask.Hero, true);
            GameLoader.Game.SpawnedPlayer.SkipSpecialsCooldown();

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_JUGGER_1"), null, false), null);
            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            // Exits on a Special2 press or a skip; StartSpecial2 is called afterwards in both
            // cases.
            while (!IsSkipped && !GameLoader.Game.UI.HUD.GetSpecial2ButtonPressed())
            {
                yield return CoroutineContinue;
            }
            GameLoader.Game.SpawnedPlayer.StartSpecial2();
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "HeroSpecialAbility");
            }

            HideInfo();

            GameLoader.Game.SpawnedPlayer.ForceBlockAttack = false;
            Time.timeScale = timeScale;
            SwitchMask(Mask.Special1Button, false);
            SwitchMask(Mask.Hero, false);

            FadeOutScreen.Instance.Hide();

            // The timer counts scaled seconds, e.g. at timeScale 1 and 60 steps a second about 180
            // steps pass. Then every living troll from the list takes 100000000 physical damage;
            // the loop ends sooner if all of them die first.
            var timer = 3f;
            while (enemies.Any(x => !x.IsDead()))
            {
                timer -= Time.deltaTime;
                if (timer <= 0f)
                {
                    foreach (var enemy in enemies)
                    {
                        if (!enemy.IsDead())
                        {
                            enemy.ReceiveDamage(BaseUnitController.DamageType.Physical, 100000000, false, GameLoader.Game.SpawnedPlayer, BaseUnitController.DamageAttackType.Other);
                        }
                    }
                    break;
                }

                yield return CoroutineContinue;
            }

            yield return TutorialDone();

            // Runs after the finishing step and passes WavesCounts minus one to AllowStartWaves.
            GameLoader.Game.EnemySpawner.AllowStartWaves(GameLoader.Game.EnemySpawner.WavesCounts - 1);
        }

        public override void Start()
        {
            base.Start();

            Context.SkipTutorialButton.gameObject.SetActive(false);
        }

        private System.Collections.IEnumerator TutorialDone()
        {
            yield return FinishTutorial(GameTutorial.SpecialAbility);
            NextGameState = new EmptyState();
            yield break;
        }
    }
}
