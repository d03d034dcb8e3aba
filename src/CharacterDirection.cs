/// <summary>
/// Character facing with Left as zero, the default, and Right as one.
/// </summary>
public enum CharacterDirection
{
	Left, Right
}
