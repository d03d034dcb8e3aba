// Stand-in for BitStrap: the BitStrap namespace, which src/ imports but whose members it never calls.
namespace BitStrap
{
    /// <summary>Holds the namespace so that `using BitStrap;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
