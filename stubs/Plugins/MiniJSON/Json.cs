// Stand-in for MiniJSON: the MiniJSON namespace, which src/ imports but whose members it never calls.
namespace MiniJSON
{
    /// <summary>Holds the namespace so that `using MiniJSON;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
