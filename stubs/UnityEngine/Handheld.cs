// Stand-in for UnityEngine.Handheld: no movie player here; the movie is logged and counts as played.
namespace UnityEngine
{
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("[Handheld] movie " + path + " (" + controlMode + ", " + scalingMode + ")");
            return true;
        }
    }
}
