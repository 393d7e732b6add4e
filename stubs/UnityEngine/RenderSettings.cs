// Stand-in for UnityEngine.RenderSettings: scene fog and light settings, kept but not drawn.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color fogColor = Color.gray;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }
}
