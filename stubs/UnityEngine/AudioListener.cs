// Stand-in for UnityEngine.AudioListener: global pause and volume, kept (there is no sound).
namespace UnityEngine
{
    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;
    }
}
