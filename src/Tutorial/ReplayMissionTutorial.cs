/*
 * Points at the survival mission with a right-hand message and waits for it to be closed or
 * skipped. It then drops the mask, waits while the mission details window is open, and marks
 * ReplayMission complete.
 */
using System;
using System.Collections;
using Common.States;
using Connection;
using UnityEngine;

namespace Tutorial
{
    public class ReplayMissionTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {


        public ReplayMissionTutorial(MainMenuTutorial context) : base(context)
        {
        }

        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPReplayMission", String.Empty, 0);
            
            SwitchMask(Mask.SurvivalMission, true);
            var msgIter = ShowMessageWindow(String.Empty, "Play Mission repeatedly", true);
            while (msgIter.MoveNext())
            {
                if (IsSkipped)
                    break;
                yield return CoroutineContinue;
            }
            SwitchMask(Mask.SurvivalMission, false);
            // Stops waiting as soon as the window closes or the tutorial is skipped.
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelTierMap.IsDetailsWindowShow && !IsSkipped);
            yield return FinishTutorial(MenuTotorials.ReplayMission);
        }
    }
}
