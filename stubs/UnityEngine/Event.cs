// Stand-in for the Unity engine: UnityEngine.Event, named by the scripts only as a type.
namespace UnityEngine
{
    public sealed class Event { }
}
