// Stand-in for the Unity engine: AndroidJavaClass. There is no Java VM here, so static calls into Java do nothing.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { }

        public void CallStatic(string methodName, params object[] args) { }
    }
}
