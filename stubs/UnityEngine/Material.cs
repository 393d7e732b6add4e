// Stand-in for UnityEngine.Material: a shader and its property values, kept in a dictionary (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { props["_MainTex"] = value; } }
        public Color color { get { return props.ContainsKey("_Color") ? (Color)props["_Color"] : Color.white; } set { SetColor("_Color", value); } }

        /// <summary>
        /// True only for properties set on this object, whereas Unity answers from the shader's
        /// declared properties whether or not they were set.
        /// </summary>
        public bool HasProperty(string propertyName) => props.ContainsKey(propertyName);
        public void SetColor(string propertyName, Color value) => props[propertyName] = value;
        public void SetFloat(string propertyName, float value) => props[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => props[propertyName] = value;
        public void SetTextureOffset(string propertyName, Vector2 offset) => props[propertyName + "_ST.offset"] = offset;
        public void SetTextureScale(string propertyName, Vector2 scale) => props[propertyName + "_ST.scale"] = scale;
        public Vector2 GetTextureOffset(string propertyName) =>
            props.TryGetValue(propertyName + "_ST.offset", out object o) ? (Vector2)o : Vector2.zero;

        T Get<T>(string key) where T : class => props.TryGetValue(key, out object o) ? o as T : null;
    }
}
