// Stand-in for UnityEngine.Object: name, Unity's null semantics, Instantiate, Destroy, DontDestroyOnLoad, Find*OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_name;
        internal bool destroyed;

        // A name the game gives an object at run time is no prefab's child: a placeholder makes no child of that name.
        internal static readonly HashSet<string> namedAtRunTime = new HashSet<string>();

        public virtual string name { get { return m_name; } set { m_name = value; if (this is GameObject) namedAtRunTime.Add(value); } }
        internal void SetName(string value) => m_name = value;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

        internal Object CloneShallow() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root is marked, so a child keeps its whole hierarchy; Unity applies this only to
            // root objects and warns when given a child.
            if (go != null) go.transform.Root().gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in Engine.SceneComponents(type)) return c;
            return null;
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            List<Component> found = new List<Component>(Engine.SceneComponents(type));
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }
    }
}
