/*
 * Announces the survival mission type with a right-hand message over the SurvivalMission mask.
 * After the message is closed or skipped, it waits while the mission details window stays open and
 * then removes the mask. This step makes no FinishTutorial call.
 */
using System;
using System.Collections;
using Common.States;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{

    public class SurvivalTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        public SurvivalTutorial(MainMenuTutorial context) : base(context)
        {
        }
        
        public override IEnumerator DoWork()
        {
            SwitchMask(Mask.SurvivalMission, true);
            var msgIter = ShowMessageWindow(String.Empty, "Congratulation! You are reached new mission type: SURVIVAL!", true);
            while (msgIter.MoveNext())
            {
                if (IsSkipped)
                    break;
                yield return CoroutineContinue;
            }
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelTierMap.IsDetailsWindowShow && !IsSkipped);
            SwitchMask(Mask.SurvivalMission, false);
        }
    }
}
