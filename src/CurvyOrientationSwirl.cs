/// <summary>
/// Describes whether to apply the Up vector of the orientation
/// </summary>
public enum CurvyOrientationSwirl
{
    /// <summary>
    /// Do not use the up vector
    /// </summary>
    None,
    /// <summary>
    /// Interpolate the up vector for each segment
    /// </summary>
    Segment,
    /// <summary>
    /// Interpolate the up vector over the whole spline
    /// </summary>
    Spline
}
