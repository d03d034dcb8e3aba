/*
 * Unlocks a button from the main-menu tutorial state. Post waits until the tutorial is passed; Pre
 * also unlocks while it is still needed.
 */
namespace Tutorial
{
public class MainMenuButtonBlocker : TutorButtonBlocker
{
	public MenuTotorials TutorialsType;

	protected override bool CheckRemoveBlockStatus()
	{
		// Stays blocked until a main-menu tutorial is registered.
		if (!TutorialManager.MainMenuInit)
			return false;

		if (Check == CheckType.Post)
			return TutorialManager.MainMenu.CheckTutorialPassed(TutorialsType);

	    return (TutorialManager.MainMenu.CheckNeedTutorial(TutorialsType) || TutorialManager.MainMenu.CheckTutorialPassed(TutorialsType));
	}

}
}
