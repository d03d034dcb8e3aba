using UnityEngine;
using System;

/// <summary>
/// Describes what to draw in the Editor when using the HandleTool
/// </summary>
[System.Flags]
public enum CurvySplineGizmos
{
    None = 0,
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1, so 1 is unused; All sets the low 16 bits.
    /// </summary>
    Curve = 1 << 1,
    Approximation = 1 << 2,
    Tangents = 1 << 3,
    Orientation = 1 << 4,
    Labels = 1 << 5,
    UserValues = 1 << 6,
    Network = 1 << 7,
    All = 65535
}
