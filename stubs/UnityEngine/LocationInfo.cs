// Stand-in for the Unity engine: LocationInfo, named by the scripts only as a type.
namespace UnityEngine
{
    public struct LocationInfo { }
}
