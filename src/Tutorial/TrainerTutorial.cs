/*
 * Guided trainer walkthrough with input disabled. It points at the trainer button until the
 * trainer panel opens; a skip at that point finishes at once. Next it has the player select talent
 * Passive1 and train it with gold or crystals, then waits for the server and the upgrade before
 * asking for the back button. Last, it centers the map on the last unlocked story mission and
 * waits for MissionChoosedClick. Start subscribes that event and Cleanup unsubscribes it; the
 * handler sets isFightButtonClick. After finishing, the mission starts unless the tutorial was
 * skipped.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    public class TrainerTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        /// <summary>
        /// Cast to int and used as the index into PanelTrainer.Talants.
        /// </summary>
        public const HeroStats.TalantId TargetTalentId = HeroStats.TalantId.Passive1;
        private bool isFightButtonClick;

        public TrainerTutorial(MainMenuTutorial context) : base(context)
        {

        }
        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorTrainer", string.Empty, 0);
            InputManager.Instance.DisableInput = true;
            FadeOutScreen.SwitchMask(Mask.TrainerButton, true);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_TRAINER1_1"), null, true), Context.TrainerButton);
            // Ends when the trainer panel is shown or the tutorial is skipped.
            yield return WaitCondition.While(() => NavigationPanel.Instance.ShowedPanel != NavigationPanel.PanelId.Trainer && !IsSkipped);
            HideInfo();
            FadeOutScreen.SwitchMask(Mask.TrainerButton, false);
            // An early skip re-enables input, finishes Trainer and leaves out every later stage.
            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Trainer", 0);
                InputManager.Instance.DisableInput = false;
                yield return FinishTutorial(MenuTotorials.Trainer);
                yield break;
            }

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_TRAINER1_TALENTS"), null, false), NavigationPanel.Instance.PanelTrainer.Talants[(int)TargetTalentId].transform);

            FadeOutScreen.Instance.Show();
            Context.TrainerSlide1.Visibility = true;
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelTrainer.SelectedTalant != TargetTalentId && !IsSkipped);

            HideInfo();
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_TRAINER2_TRAIN_BUTTON"), null, false), NavigationPanel.Instance.PanelTrainer.TutorialPivotTrainForGoldButton.transform);

            Context.TrainerSlide1.Visibility = false;
            Context.TrainerSlide2.Visibility = true;

            // Either purchase route ends the wait.
            yield return WaitCondition.While(() => !NavigationPanel.Instance.PanelTrainer.TalantTrainedForCrystal && !NavigationPanel.Instance.PanelTrainer.TalantTrainedForGold && !IsSkipped);
            HideInfo();
            // Waits for any pending server request whether or not the tutorial is skipped, then
            // for the talent upgrade unless it is skipped.
            yield return WaitCondition.While(() => Connection.ConnectionManager.Instance.IsInProgress);
            yield return WaitCondition.While(() => PlayerInfo.ActiveHero.IsUpgradingTalent() && !IsSkipped);
            Context.TrainerSlide2.Visibility = false;
            Context.PressBackButtonSlide.Visibility = true;
            // This mask stays on through the fight stage and comes off only after the mission
            // click.
            FadeOutScreen.SwitchMask(Mask.TrainerWindowBackButton, true);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_TRAINER2_BACK_BUTTON"), null, false), null);

            // Ends once the trainer panel is closed.
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelTrainer.IsShown() && !IsSkipped);
            HideInfo();
            Context.PressBackButtonSlide.Visibility = false;

            /*
             * FIGHT! Click on first mission step
             */
            StoryMission lastStory = MainMenuMapLoader.Instance.CurrentTier.getLastUnlockedMission();
            // Unity's object truth test; without a last unlocked mission the camera is not moved
            // and no mission is started at the end.
            if (lastStory)
            {
                MainMenuMapLoader.Instance.MapCamera.Show(lastStory.GetComponent<MainMenu.Maps.Buttons.MissionMapObject>().Position, 0f,
                    -1f);
            }

            FadeOutScreen.Instance.Show();

            Context.ShowAvatar(false, string.Empty);
            Context.StartFirstMissionSlide.Visibility = true;

            FadeOutScreen.SwitchMask(Mask.FightButton, true);
            FadeOutScreen.SwitchMask(Mask.FirstMissionButton, true);
            // Set only for the wait below and cleared right after it.
            MainMenu.Maps.Buttons.MissionButtonManager.Instance.ManualStartMission = true;
            // The handler has been subscribed since Start, so an earlier mission click would
            // already have set this; resetting it means only a click from here on counts.
            isFightButtonClick = false;

            yield return WaitCondition.While(() => !isFightButtonClick && !IsSkipped);

            MainMenu.Maps.Buttons.MissionButtonManager.Instance.ManualStartMission = false;
            FadeOutScreen.SwitchMask(Mask.FirstMissionButton, false);
            FadeOutScreen.SwitchMask(Mask.TrainerWindowBackButton, false);

            Context.StartFirstMissionSlide.Visibility = false;
            Context.HideAvatar();

            FadeOutScreen.Instance.Hide();

            // Input is re-enabled here, or in the first-step skip branch above.
            InputManager.Instance.DisableInput = false;

            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Trainer", 0);

            }

            // FinishTutorial sets EmptyState too; the next line sets it again.
            yield return FinishTutorial(MenuTotorials.Trainer);
            NextGameState = new EmptyState();

            // The mission starts only after completion is confirmed, and only when the tutorial
            // was not skipped.
            if (!IsSkipped && lastStory)
            {
                GameLoader.StartMission(lastStory.GetComponent<MainMenu.Maps.Buttons.MissionMapObject>().Source.MissionId);
            }
        }

        public override void Start()
        {
            base.Start();
            // Paired with the unsubscribe in Cleanup; the two must stay balanced.
            MainMenu.Maps.Buttons.MissionButtonManager.Instance.MissionChoosedClick += MissionChoosed;
        }

        public override void Cleanup()
        {
            MainMenu.Maps.Buttons.MissionButtonManager.Instance.MissionChoosedClick -= MissionChoosed;
            base.Cleanup();
        }

        private void MissionChoosed()
        {
            isFightButtonClick = true;
        }
    }
}
