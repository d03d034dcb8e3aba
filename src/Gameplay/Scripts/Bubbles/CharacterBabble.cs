namespace Gameplay.Scripts.Bubbles
{
    /// <summary>
    /// Kinds of speech bubble a character can say; each has its prefab in CharacterBabblesProfiler.
    /// </summary>
    public enum CharacterBabble
    {
        Crit,
        Block,
        Immune,
        Emotion1,
        Emotion2,
        Dodge
    }
}
