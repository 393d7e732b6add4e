// Stand-in for UnityEngine.Resources and TextAsset: data files under DataPath/Resources, blank placeholder prefabs and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes;

        public string text => Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;

        internal static TextAsset FromFile(string path, string name) => new TextAsset { m_bytes = File.ReadAllBytes(path), name = name };
    }

    public sealed class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv" };
        // Assets that are not prefabs, by path prefix: what the callers cast Load(path) to.
        static readonly string[][] assetKinds =
        {
            new[] { "Textures/", "UnityEngine.Texture2D" }, new[] { "Sound/", "UnityEngine.AudioClip" },
            new[] { "Prefabs/Quest/kumo", "UnityEngine.Texture2D" },
        };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static Dictionary<string, string[]> prefabs;

        public static Object Load(string path) => Load(path, null);

        /// <summary>
        /// A path with no file behind it still gives an object here: a blank placeholder prefab for
        /// GameObject, or a blank asset from the engine for other types. Unity's Load returns null
        /// for an asset it cannot find. Only a TextAsset request with no matching text file gives
        /// null in this stub.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string file = TextFile(path);
            if (file != null && (type == null || type.IsAssignableFrom(typeof(TextAsset)))) type = typeof(TextAsset);
            type ??= Kind(path) ?? typeof(GameObject);
            if (type == typeof(Object)) type = typeof(GameObject);
            string key = path + "|" + type;
            if (loaded.TryGetValue(key, out Object o) && Object.Alive(o)) return o;
            if (type == typeof(TextAsset)) o = file != null ? TextAsset.FromFile(file, Path.GetFileName(path)) : null;
            else o = type == typeof(GameObject) ? Prefab(path) : Engine.BlankAsset(type, Path.GetFileName(path));
            return loaded[key] = o;
        }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(Engine.DataPath, "Resources", path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (f.EndsWith(".meta")) continue;
                    string rel = Path.GetRelativePath(Path.Combine(Engine.DataPath, "Resources"), f).Replace('\\', '/');
                    Object o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), type);
                    if (o != null && type.IsInstanceOfType(o)) list.Add(o);
                }
            return list.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded in this stub: a new operation is returned without any work, cached
        /// objects stay in the cache, and UnloadAsset ignores its argument, whereas Unity frees the
        /// assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static void UnloadAsset(Object assetToUnload) { }

        static string TextFile(string path)
        {
            foreach (string ext in textExtensions)
            {
                string f = Path.Combine(Engine.DataPath, "Resources", path + ext);
                if (File.Exists(f)) return f;
            }
            string exact = Path.Combine(Engine.DataPath, "Resources", path);
            return Path.HasExtension(path) && File.Exists(exact) ? exact : null;
        }

        static Type Kind(string path)
        {
            foreach (string[] k in assetKinds) if (path.StartsWith(k[0])) return Engine.FindType(k[1]);
            return path.Contains("/Animations/") ? Engine.FindType("UnityEngine.AnimationClip") : null;
        }

        // A prefab: a blank placeholder outside the scene, holding the components prefabs.txt names for its path.
        static GameObject Prefab(string path)
        {
            GameObject go = new GameObject(Path.GetFileName(path), false, true);
            if (Prefabs().TryGetValue(path, out string[] names))
                foreach (string n in names)
                {
                    // "Field[N]" after a component: the prefab's array holds N elements (blank ones are made 10 long);
                    // "Field[A,B,...]": its elements are named A, B, ... in order.
                    int b = n.IndexOf('[');
                    string[] elementNames = b > 0 ? n.Substring(b + 1).TrimEnd(']').Split(',') : null;
                    if (elementNames != null)
                    {
                        bool counted = int.TryParse(elementNames[0], out int len);
                        if (!counted) len = elementNames.Length;
                        Component owner = go.GetComponents<Component>()[^1];
                        System.Reflection.FieldInfo f = null;
                        for (Type ot = owner.GetType(); f == null && ot != null; ot = ot.BaseType)
                            f = ot.GetField(n.Substring(0, b), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                        if (f?.GetValue(owner) is Array arr && arr.Length > len)
                        {
                            Array cut = Array.CreateInstance(arr.GetType().GetElementType(), len);
                            Array.Copy(arr, cut, len);
                            for (int i = len; i < arr.Length; i++)
                                if (arr.GetValue(i) is GameObject eg) eg.transform.parent = null; else if (arr.GetValue(i) is Component ec) ec.transform.parent = null;
                            f.SetValue(owner, cut);
                        }
                        if (!counted && f?.GetValue(owner) is Array named)
                            for (int i = 0; i < len; i++) (named.GetValue(i) is Component ec ? ec.gameObject : (Object)named.GetValue(i)).SetName(elementNames[i]);
                        continue;
                    }
                    Type t = Engine.FindType(n);
                    if (t != null) go.AddComponent(t);
                    else Debug.LogWarning("prefabs.txt: no type " + n + " for " + path);
                }
            return go;
        }

        // Lines "Prefabs/World/World: WorldManager, WorldMenu"; '#' starts a comment.
        static Dictionary<string, string[]> Prefabs()
        {
            if (prefabs != null) return prefabs;
            prefabs = new Dictionary<string, string[]>();
            string file = Path.Combine(Engine.DataPath, "Resources", "prefabs.txt");
            if (!File.Exists(file)) return prefabs;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Split('#')[0].Trim();
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                prefabs[line.Substring(0, colon).Trim()] = System.Text.RegularExpressions.Regex.Matches(line.Substring(colon + 1), @"[^\s,\[]+(\[[^\]]*\])?").Select(m => m.Value).ToArray();
            }
            return prefabs;
        }

        internal static void Forget() { loaded.Clear(); prefabs = null; }
    }
}
