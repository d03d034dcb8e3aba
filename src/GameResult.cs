/// <summary>
/// Match stages and outcomes; starting is zero and therefore the default.
/// </summary>
public enum GameResult
{
    starting, gameInProgress, victory, defeated
}
