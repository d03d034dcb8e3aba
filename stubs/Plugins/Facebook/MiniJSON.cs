// Stand-in for the Facebook SDK: the Facebook.MiniJSON namespace, which src/ imports but whose members it never calls.
namespace Facebook.MiniJSON
{
    /// <summary>Holds the namespace so that `using Facebook.MiniJSON;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
