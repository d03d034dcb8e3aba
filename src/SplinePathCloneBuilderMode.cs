/// <summary>
/// Two cloning modes with explicit values; CloneIndividual is zero, the default.
/// </summary>
public enum SplinePathCloneBuilderMode
{
    CloneIndividual = 0,
    CloneGroup = 1
}
