using System.Collections;
using Common.States;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// Has no steps of its own: it hands its machine straight back to idle. MainMenuTutorial.Play
    /// never starts it.
    /// </summary>
    public class BoostsTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {

        public BoostsTutorial(MainMenuTutorial context) : base(context)
        {
        }

        public override IEnumerator DoWork()
        {
            NextGameState = new EmptyState();
            yield break;
        }
    }
}
