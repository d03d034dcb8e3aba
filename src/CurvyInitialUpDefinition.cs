/// <summary>
/// Up vector definition for segments
/// </summary>
public enum CurvyInitialUpDefinition
{
    /// <summary>
    /// ControlPoint is 0, the default for an unset field.
    /// </summary>
    ControlPoint,
    MinAxis
}
