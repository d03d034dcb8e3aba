namespace Tutorial
{
    /// <summary>
    /// In-mission tutorials. Passed ones are stored by name (see
    /// GamePlayTutorial.TutorialTypeToString), so a value must not be renamed.
    /// </summary>
    public enum GameTutorial
    {
        FirstStart,
        Potion,
        EnemySpecialAttack,
        SpecialAbility,
        AutoBattle,
    }
}
