// Stand-in for UnityEngine.Shader: a named blank shader (nothing is drawn).
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
