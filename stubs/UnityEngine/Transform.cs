// Stand-in for UnityEngine.Transform: parent and children, local and world position, rotation and scale, Find by name or path.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 lossyScale => m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);

        public Vector3 position
        {
            get { return m_parent == null ? lp : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, lp); }
            set
            {
                if (m_parent == null) { lp = value; return; }
                Vector3 v = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), s = m_parent.lossyScale;
                lp = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? lr : m_parent.rotation * lr; }
            set { lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Setting the parent keeps the world position, rotation and scale, as Unity 4 does.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent == value) return;
                for (Transform p = value; p != null; p = p.m_parent) if (p == this) return;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                bool was = gameObject.activeInHierarchy;
                m_parent?.children.Remove(this);
                m_parent = value;
                m_parent?.children.Add(this);
                position = pos;
                rotation = rot;
                Vector3 s = m_parent == null ? Vector3.one : m_parent.lossyScale;
                ls = new Vector3(Div(scale.x, s.x), Div(scale.y, s.y), Div(scale.z, s.z));
                if (gameObject.inScene && was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
            }
        }

        // Attaches without keeping the world position (building and copying hierarchies).
        internal void Link(Transform parent)
        {
            m_parent?.children.Remove(this);
            m_parent = parent;
            m_parent?.children.Add(this);
        }

        internal Transform Root() => m_parent == null ? this : m_parent.Root();

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// Unity's Find returns null when no child matches; this one goes through FindChild, so on
        /// a placeholder it creates the missing child instead.
        /// </summary>
        public Transform Find(string name) => FindChild(name);

        // On a placeholder a missing child is created, as the prefab would have held it.
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = t.Child(part);
                if (next == null)
                {
                    if (!t.gameObject.placeholder || Object.namedAtRunTime.Contains(part)) return null;
                    next = Engine.NewChild(t.gameObject, part, t.gameObject.depth).transform;
                }
                t = next;
            }
            return t;
        }

        internal Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/')) if ((t = t?.Child(part)) == null) return null;
            return t;
        }

        Transform Child(string name)
        {
            foreach (Transform c in children) if (Alive(c) && c.gameObject.name == name) return c;
            return null;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation(d);
        }

        public void Rotate(Vector3 eulerAngles) => lr = lr * Quaternion.Euler(eulerAngles);
    }
}
