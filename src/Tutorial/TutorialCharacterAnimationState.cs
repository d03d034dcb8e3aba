namespace Tutorial
{
    /// <summary>
    /// Animations of the tutorial character; Disable stands for any clip the translator does not
    /// know.
    /// </summary>
    public enum TutorialCharacterAnimationState
    {
        Idle,
        Emotion1,
        Disable,
    }
}
