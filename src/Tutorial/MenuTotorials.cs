namespace Tutorial
{
    /// <summary>
    /// Main-menu walkthroughs. Passed ones are stored on the server by name (see
    /// MainMenuTutorial.TutorialTypeToString), so a value must not be renamed.
    /// </summary>
    public enum MenuTotorials
    {
        FirstMission,
        Trainer,
        Inventory,
        Potion,
        BlackSmithUpgrade,
        BlackSmithDissasemble,
        QuestPart1,
        QuestPart2,
        Scrolls,
        SurvivalTicket,
        Shop,
        ReplayMission,
    }
}
