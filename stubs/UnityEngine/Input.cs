// Stand-in for UnityEngine.Input: there is no touch screen or keyboard, so nothing is ever pressed.
namespace UnityEngine
{
    public sealed class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetKeyDown(KeyCode key) => false;
    }
}
