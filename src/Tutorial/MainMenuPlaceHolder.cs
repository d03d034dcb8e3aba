/*
 * Keeps placeholder content blocked until the main-menu tutorial reports TutorialsType as passed.
 */
namespace Tutorial
{
public class MainMenuPlaceHolder : ContentBlocker
{
    public MenuTotorials TutorialsType;

	protected override bool CheckRemoveBlockStatus()
    {
        if ((TutorialManager.MainMenu == null))
            return false;

        return TutorialManager.MainMenu.CheckTutorialPassed(TutorialsType);
    }
}
}
