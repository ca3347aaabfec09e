// Stand-in for Unity's Transform: parent/child hierarchy with real position, rotation and scale math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;
        Transform m_parent;
        readonly List<Transform> m_children = new List<Transform>();

        protected internal Transform() { }

        public bool hasChanged { get; set; }

        internal List<Transform> ChildList() { return new List<Transform>(m_children); }

        // Moves place and hierarchy from the Transform being replaced (GameObject.ReplaceTransform).
        internal void TakeOver(Transform old)
        {
            m_localPosition = old.m_localPosition;
            m_localRotation = old.m_localRotation;
            m_localScale = old.m_localScale;
            m_parent = old.m_parent;
            if (m_parent != null)
            {
                int i = m_parent.m_children.IndexOf(old);
                if (i >= 0) m_parent.m_children[i] = this;
            }
            m_children.Clear();
            m_children.AddRange(old.m_children);
            foreach (Transform c in m_children) c.m_parent = this;
            old.m_children.Clear();
            old.m_parent = null;
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = Quaternion.Normalize(value); Changed(); }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; Changed(); }
        }

        void Changed()
        {
            hasChanged = true;
            foreach (Transform c in m_children) c.Changed();
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // This multiplies parent and local scale one component at a time and ignores rotation.
            // Unity derives lossyScale from the world matrix, so a rotated child under a parent
            // with non-uniform scale can get a different value there.
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        // ---- conversions ----

        static Vector3 DivideScale(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_localRotation * Vector3.Scale(m_localScale, position) + m_localPosition;
            return m_parent == null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
            return DivideScale(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = m_localRotation * Vector3.Scale(m_localScale, vector);
            return m_parent == null ? v : m_parent.TransformVector(v);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            Vector3 v = m_parent == null ? vector : m_parent.InverseTransformVector(vector);
            return DivideScale(Quaternion.Inverse(m_localRotation) * v, m_localScale);
        }

        // ---- motion ----

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent: the new parent is a child of this transform.");
                return;
            }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            int scene = root.gameObject.m_sceneHandle;

            if (m_parent != null) m_parent.m_children.Remove(this);
            else GameObject.RemoveRoot(go);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else
            {
                go.m_sceneHandle = scene;
                GameObject.AddRoot(go);
            }

            if (worldPositionStays)
            {
                m_localPosition = p == null ? wp : p.InverseTransformPoint(wp);
                m_localRotation = p == null ? wr : Quaternion.Normalize(Quaternion.Inverse(p.rotation) * wr);
                m_localScale = p == null ? ws : DivideScale(ws, p.lossyScale);
            }
            Changed();

            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) PlayerLoop.ActivateHierarchy(go);
            else if (wasActive && !nowActive) PlayerLoop.DeactivateHierarchy(go);
        }

        // Detach without messages (destruction).
        internal void DetachRaw()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else GameObject.RemoveRoot(gameObject);
            m_parent = null;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform c in t.m_children)
                {
                    if (c.name == part) { found = c; break; }
                }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public bool IsChildOf(Transform parent)
        {
            Transform t = this;
            while (t != null)
            {
                if (t == parent) return true;
                t = t.m_parent;
            }
            return false;
        }

        List<Transform> Siblings()
        {
            if (m_parent != null) return m_parent.m_children;
            return null;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            if (s != null)
            {
                s.Remove(this);
                s.Insert(Mathf.Clamp(index, 0, s.Count), this);
            }
            else
            {
                List<GameObject> roots = GameObject.RootList;
                GameObject go = gameObject;
                roots.Remove(go);
                int i = 0, pos = roots.Count;
                for (int k = 0; k < roots.Count; k++)
                {
                    if (roots[k].m_sceneHandle != go.m_sceneHandle) continue;
                    if (i == index) { pos = k; break; }
                    i++;
                }
                roots.Insert(pos, go);
            }
            hasChanged = true;
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return ChildList().GetEnumerator(); }
    }
}
