/// <summary>
/// Describes how to interpret the orientation of ControlPoints
/// </summary>
public enum CurvyOrientation
{
    /// <summary>
    /// Do not calculate an orientation
    /// </summary>
    None,
    /// <summary>
    /// Orientation matches with the curves tangent
    /// </summary>
    Tangent,
    /// <summary>
    /// Curve orientation is interpolated from the orientation of the control points
    /// </summary>
    ControlPoints
}
