/*
 * Walks the player through quests. With input disabled and the screen faded, it keeps the quest
 * button unmasked and shows three localized messages in turn, each held until it is closed or the
 * tutorial is skipped. It then restores the mask, the fade and input, finishes QuestPart1 and
 * opens the quests panel.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using Miscellaneous.Scripts.Input;
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
    public class QuestsTutorials : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        public QuestsTutorials(MainMenuTutorial context) : base(context)
        { }

        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorQuest", string.Empty, 0);
            // Input stays off until the three messages are done or skipped.
            InputManager.Instance.DisableInput = true;
            FadeOutScreen.Instance.Show();
            FadeOutScreen.SwitchMask(Mask.QuestButton, true);
            var iter = ShowMessageWindow(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_QUESTS_1"));
            // After a skip, each later message is still opened by its first MoveNext and then the
            // loop breaks at once; TutorialDone closes the window.
            while (iter.MoveNext())
            {
                if (IsSkipped)
                    break;
                yield return CoroutineContinue;
            }
            
            iter = ShowMessageWindow(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_QUESTS_2"));
            while (iter.MoveNext())
            {
                if (IsSkipped)
                    break;
                yield return CoroutineContinue;
            }

            iter = ShowMessageWindow(String.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_MENU_QUESTS_3"));
            while (iter.MoveNext())
            {
                if (IsSkipped)
                    break;
                yield return CoroutineContinue;
            }

            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Quests", 0);
            }
            FadeOutScreen.SwitchMask(Mask.QuestButton, false);
            FadeOutScreen.Instance.Hide();
            InputManager.Instance.DisableInput = false;
            HideInfo();
            // The quests panel opens only after completion has been confirmed.
            yield return TutorialDone();
            NavigationPanel.Instance.ShowQuests();
        }

        IEnumerator TutorialDone()
        {
            CloseMessageWindow();
            // FinishTutorial already sets EmptyState, so the assignment below repeats the same
            // state.
            yield return FinishTutorial(MenuTotorials.QuestPart1);
            NextGameState = new EmptyState();
        }

    }
}
