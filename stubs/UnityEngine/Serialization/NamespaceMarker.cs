// Stand-in for the Unity engine: the UnityEngine.Serialization namespace, which src/ imports but whose members it never calls.
namespace UnityEngine.Serialization
{
    /// <summary>Holds the namespace so that `using UnityEngine.Serialization;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
