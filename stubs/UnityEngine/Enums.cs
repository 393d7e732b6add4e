// Stand-in for Unity's small enums that src/ names (values as in Unity).
namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { RGB24 = 3 }
    public enum TouchScreenKeyboardType { ASCIICapable = 1, NumberPad = 4 }
    public enum FullScreenMovieControlMode { Hidden = 3 }
    public enum FullScreenMovieScalingMode { AspectFit = 1 }
}
