/*
 * Runs the enemy special attack tutorial with the game paused: it logs a start event, locks the
 * gamepad, sets the time scale to zero and highlights the hero while a message shows. Afterwards
 * it unlocks input, resets the hero's special cooldowns, hides the fade screen and waits for
 * FinishTutorial.
 */
using CymeVik;
using Connection;
using System.Collections;

using Common.States;
using UnityEngine;

namespace Tutorial.Gameplay
{
	public class EnemySpecialAttackTutorial : TutorialStateBase<GamePlayTutorial, GameTutorial>
	{
		public EnemySpecialAttackTutorial(GamePlayTutorial context)
			: base(context)
		{

		}

		public override IEnumerator DoWork()
		{
			ConnectionManager.Instance.LogEvent("Tutorial",
				"GPTutorMobSpecials",
				string.Empty,
				0);

			// disable gamepad
			GameLoader.Game.UI.HUD.Gamepad.Disable = true;
			// stop time
			float timescale = Time.timeScale;
			Time.timeScale = 0;

			// use mask for hero
			SwitchMask(Mask.Hero, true);

			var messageWindow = ShowMessageWindow(string.Empty, Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_ENEMY_SPECIAL_1"));
			while (messageWindow.MoveNext())
			{
				if (IsSkipped)
				{
					// Skip Tutorial
					ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Enemy Special Attack", 0);

					CloseMessageWindow();
					break;
				}
				yield return CoroutineContinue;
			}

			SwitchMask(Mask.Hero, false);
			GameLoader.Game.UI.HUD.Gamepad.Disable = false;

			GameLoader.Game.SpawnedPlayer.SkipSpecialsCooldown();

			FadeOutScreen.Instance.Hide();


			yield return FinishTutorial(GameTutorial.EnemySpecialAttack);

			// The saved time scale is restored only after FinishTutorial completes, so the game
			// stays paused until then.
			Time.timeScale = timescale;
		}
	}
}
