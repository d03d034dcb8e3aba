// Stand-in for Master Audio: the DarkTonic.MasterAudio namespace, which src/ imports but whose members it never calls.
namespace DarkTonic.MasterAudio
{
    /// <summary>Holds the namespace so that `using DarkTonic.MasterAudio;` resolves.</summary>
    internal static class NamespaceMarker
    {
    }
}
