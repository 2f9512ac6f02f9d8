// Part of the stand-in for the Unity engine: Input, fed by the host (Engine.SetTouches / Engine.SetMouse).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        F1,
        F2
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static bool held, down, up;

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// This stub always returns false, whatever the key; Unity reports whether that key went
        /// down this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
    }
}
