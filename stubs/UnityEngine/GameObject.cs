// Stand-in for UnityEngine.GameObject: components, active state, Find by name or path, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, keep, placeholder;
        internal int depth;
        bool m_active = true;

        public int layer { get; set; }

        public GameObject(string name) : this(name, true, false) { }

        internal GameObject(string name, bool inScene, bool placeholder)
        {
            SetName(name);
            this.placeholder = placeholder;
            Transform t = new Transform();
            t.m_go = this;
            components.Add(t);
            if (inScene) Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Collider collider => GetComponent<Collider>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get { Transform p = transform.parent; return m_active && (p == null || p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (inScene && was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetExisting(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            components.Add(c);
            if (placeholder) Engine.FillFields(c, depth);
            if (inScene) Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(string type) => Engine.FindType(type) is Type t ? GetComponent(t) : null;

        // On a placeholder a missing concrete component is added, as the prefab would have held it.
        public Component GetComponent(Type type)
        {
            Component c = GetExisting(type);
            if (c != null) return c;
            // Asked by an abstract base, the placeholder holds that base's concrete component.
            if (placeholder && type.IsAbstract) type = Engine.Concrete(type) ?? type;
            return placeholder && Engine.CanAdd(type) ? AddComponent(type) : null;
        }

        Component GetExisting(Type type)
        {
            foreach (Component c in components) if (Alive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (Alive(c) && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));

        public Component GetComponentInChildren(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, false, list, true);
            if (list.Count > 0) return list[0];
            // Where nothing in the hierarchy matches, a placeholder gets the component added on
            // itself rather than on a child; Unity returns null here.
            return placeholder && Engine.CanAdd(type) ? AddComponent(type) : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<Component> list = new List<Component>();
            Collect(typeof(T), includeInactive, list, false);
            return list.ConvertAll(c => (T)c).ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> list, bool first)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (Alive(c) && type.IsInstanceOfType(c)) { list.Add(c); if (first) return; }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(type, includeInactive, list, first);
                if (first && list.Count > 0) return;
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.Objects())
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.FindExisting(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.Objects()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (Alive(c) && c is MonoBehaviour) received |= Engine.Call(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }
}
