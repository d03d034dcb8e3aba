using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// Has no steps of its own, and MainMenuTutorial.Play never starts it.
    /// </summary>
    public class BoostsTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {

        public BoostsTutorial(MainMenuTutorial context) : base(context)
        {
        }
    }
}
