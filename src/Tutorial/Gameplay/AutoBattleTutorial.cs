/*
 * Runs the auto battle tutorial as a coroutine: it logs a start event, locks the gamepad,
 * highlights the auto battle button and shows a message until it ends or is skipped. It then
 * restores input, waits for FinishTutorial, and only afterwards lets the enemy spawner start its
 * waves.
 */
using CymeVik;
using Connection;
using System.Collections;

using Common.States;

namespace Tutorial.Gameplay
{
	public class AutoBattleTutorial : TutorialStateBase<GamePlayTutorial, GameTutorial>
	{
		public AutoBattleTutorial(GamePlayTutorial context)
			: base(context)
		{

		}

		public override IEnumerator DoWork()
		{
			ConnectionManager.Instance.LogEvent("Tutorial",
				"GPTutorAutoBattle",
				string.Empty,
				0);

			// disable gamepad
			GameLoader.Game.UI.HUD.Gamepad.Disable = true;

			SwitchMask(Mask.AutoBattleButton, true);

			var messageWindow = ShowMessageWindow(string.Empty, Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_AUTOBATTLE_1"));
			// The message enumerator is stepped by hand so that a skip can be checked between
			// steps.
			while (messageWindow.MoveNext())
			{
				if (IsSkipped)
				{
					// Skip Tutorial
					ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Auto Battle", 0);

					CloseMessageWindow();
					break;
				}
				yield return CoroutineContinue;
			}


			SwitchMask(Mask.AutoBattleButton, false);

			GameLoader.Game.UI.HUD.Gamepad.Disable = false;

			yield return FinishTutorial(GameTutorial.AutoBattle);

			GameLoader.Game.EnemySpawner.AllowStartWaves(GameLoader.Game.EnemySpawner.WavesCounts);
		}

		public override void Start()
		{
			base.Start();

			Context.SkipTutorialButton.Hide();
		}
	}
}
