// Stand-in for the Spine runtime's Unity layer: the Spine.Unity namespace, which scripts import though they call nothing in it.
namespace Spine.Unity
{
    /// <summary>Gives the namespace a type, so that `using Spine.Unity;` resolves.</summary>
    internal static class NamespaceAnchor
    {
    }
}
