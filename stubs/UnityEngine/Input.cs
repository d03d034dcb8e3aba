// Stand-in for the Unity engine: Input, Touch, TouchPhase, KeyCode. There is no screen, mouse, keyboard or sensor: nothing is ever pressed or touched.
namespace UnityEngine
{
    public static class Input
    {
        static readonly Touch[] noTouches = new Touch[0];

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch[] touches { get { return noTouches; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Return = 13, Space = 32, J = 106, K = 107, L = 108 }
}
