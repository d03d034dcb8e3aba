// Stand-in for BG Spline: the BansheeGz.BGSpline.Components namespace, which src/ imports but whose members it never calls.
namespace BansheeGz.BGSpline.Components
{
    /// <summary>Holds the namespace so that `using BansheeGz.BGSpline.Components;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
