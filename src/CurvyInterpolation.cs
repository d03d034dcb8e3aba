/// <summary>
/// Interpolation mode
/// </summary>
public enum CurvyInterpolation
{
    /// <summary>
    /// Interpolates between the two positions of the control points (faster)
    /// </summary>
    Linear = 0,
    /// <summary>
    /// Performs a Catmul-Rom interpolation
    /// </summary>
    CatmulRom = 1,
    /// <summary>
    /// Performs a Kochanek-Bartels interpolation
    /// </summary>
    TCB = 2,
    /// <summary>
    /// Performs Bezier interpolation using TangentIn and TangentOut
    /// </summary>
    Bezier = 3
}
