// Stand-in for UnityEngine.Input: there is no touch screen or keyboard. The Player's "tap" is the one touch: the mouse
// button goes down for one frame and up on the next, at the middle of the screen.
namespace UnityEngine
{
    public sealed class Input
    {
        static int downFrame = -1;

        public static void Tap() => downFrame = Time.frameCount + 1;
        internal static void Reset() => downFrame = -1;

        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == downFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && Time.frameCount == downFrame + 1;
        public static bool GetKeyDown(KeyCode key) => false;
    }
}
