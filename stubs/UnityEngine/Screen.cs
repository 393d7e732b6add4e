// Stand-in for UnityEngine.Screen: a fixed portrait phone screen.
namespace UnityEngine
{
    public sealed class Screen
    {
        public static int width => 640;
        public static int height => 960;
    }
}
