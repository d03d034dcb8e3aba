using System;

namespace NavmeshTest
{
    /// <summary>
    /// NavMesh areas as bits of NavMeshAgent.areaMask: LayerN is area N, so its bit is 1 &lt;&lt; N.
    /// </summary>
    [Flags]
    public enum Layer
    {
        Layer4 = 1 << 4,
    }
}
