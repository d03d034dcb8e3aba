/*
 * Guides the player to the first mission. It dims the screen, shows a slide and opens masks over
 * the fight and first-mission buttons, then waits until the mission-chosen event fires or the
 * tutorial is skipped. It then undoes that setup in reverse order and marks the FirstMission
 * tutorial finished. Finally it returns the machine to an empty state and, unless skipped, starts
 * the last unlocked mission itself.
 */
using System.Collections;
using Common.States;
using Connection;
using MainMenu.Maps.Buttons;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    public class FirstMissionTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        private bool isFightButtonClick;

        public FirstMissionTutorial(MainMenuTutorial context)
            : base(context)
        {
        }

        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorMap");
            FadeOutScreen.Instance.Show();
            Context.ShowAvatar(false);
            Context.StartFirstMissionSlide.Visibility = true;
            SwitchMask(Mask.FightButton, true);
            SwitchMask(Mask.FirstMissionButton, true);
            // Set only for the wait below and cleared again before StartMission runs.
            MissionButtonManager.Instance.ManualStartMission = true;
            isFightButtonClick = false;
            // isFightButtonClick is raised by MissionChoosed, which Start subscribes to the
            // mission-chosen event.
            yield return WaitCondition.While(() => !isFightButtonClick && !IsSkipped);
            Context.StartFirstMissionSlide.Visibility = false;
            MissionButtonManager.Instance.ManualStartMission = false;
            SwitchMask(Mask.FirstMissionButton, false);
            SwitchMask(Mask.FightButton, false);
            Context.HideAvatar();
            FadeOutScreen.Instance.Hide();
            Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = false;
            yield return FinishTutorial(MenuTotorials.FirstMission);
            NextGameState = new EmptyState();
            if (!IsSkipped)
            {
                StartMission();
            }
            else
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Upgrade");
            }
        }

        /// <summary>
        /// Picks the last unlocked mission of the current map tier; with none it logs an error and
        /// starts nothing.
        /// </summary>
        private void StartMission()
        {
            var mission = MainMenuMapLoader.Instance.CurrentTier.getLastUnlockedMission();

            if (mission == null)
            {
                Debug.LogError("No missions available!");
                return;
            }

            GameLoader.StartMission(mission.gameObject.GetComponent<MissionMapObject>().Source.MissionId);
        }

        public override void Start()
        {
            base.Start();
            MissionButtonManager.Instance.MissionChoosedClick += MissionChoosed;
        }

        /// <summary>
        /// Removes the handler Start added, so this state no longer sets the flag after it ends.
        /// </summary>
        public override void Cleanup()
        {
            MissionButtonManager.Instance.MissionChoosedClick -= MissionChoosed;
            base.Cleanup();
        }

        private void MissionChoosed()
        {
            isFightButtonClick = true;
        }
    }
}
