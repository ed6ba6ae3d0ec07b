// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local position/rotation/scale with world values through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Transform parent => parentT;

        public Transform root => parentT == null ? this : parentT.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentT)
            {
                if (t == other)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>With worldPositionStays the world position, rotation and scale are kept; else the local values are.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT) || (p != null && p.IsChildOf(this)))
            {
                return;
            }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy, kept = root.gameObject.keep;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            parentT = p;
            if (p == null)
            {
                go.keep = kept;
                if (!go.IsTemplate)
                {
                    EngineLoop.roots.Add(go);
                }
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy)
            {
                EngineLoop.ActiveChanged(go, !wasActive);
            }
        }

        /// <summary>Leaves the parent's child list (or the root list).</summary>
        internal void Detach()
        {
            if (parentT != null)
            {
                parentT.children.RemoveAt(GetSiblingIndex());
            }
            else
            {
                EngineLoop.roots.RemoveAll(g => ReferenceEquals(g, gameObject));
            }
        }

        private List<Transform> Siblings => parentT?.children;

        /// <summary>
        /// A root object gives 0 here, whereas Unity gives its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => Siblings?.FindIndex(t => ReferenceEquals(t, this)) ?? 0;

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            // On a root object this does nothing, whereas Unity moves it within the scene's root
            // order.
            if (list != null)
            {
                list.RemoveAt(GetSiblingIndex());
                list.Insert(Mathf.Clamp(index, 0, list.Count), this);
            }
        }

        /// <summary>A path of child names separated by '/', inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRot.eulerAngles;
            set => localRot = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// The point is scaled by lossyScale and then rotated, unlike Unity, which applies the full
        /// local-to-world matrix. With non-uniform scale under a rotated parent the two can differ,
        /// and position and InverseTransformPoint inherit the same difference because they go
        /// through these methods.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (point - position), s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir);
            }
        }

        /// <summary>Rotates about the object's own axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    /// <summary>Every GameObject's transform is one of these; the UI values are stored, nothing is laid out.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }
}
