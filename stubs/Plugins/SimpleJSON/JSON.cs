// Stand-in for SimpleJSON: the SimpleJSON namespace, which src/ imports but whose members it never calls.
namespace SimpleJSON
{
    /// <summary>Holds the namespace so that `using SimpleJSON;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
