// Stand-in for the Unity engine's Transform and RectTransform: only what the game calls.
// Rotation is about z only (the game is 2D); world values go through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        float localAngle;
        Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, parentTransform))
            {
                return;
            }
            Vector3 worldPos = position;
            float worldAngle = WorldAngle;
            Vector3 worldScale = lossyScale;

            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                EngineLoop.roots.Remove(gameObject);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                EngineLoop.roots.Add(gameObject);
            }

            if (worldPositionStays)
            {
                position = worldPos;
                WorldAngle = worldAngle;
                // Keep the local scale where the parent's scale is 0.
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                localScl = new Vector3(
                    ps.x != 0f ? worldScale.x / ps.x : localScl.x,
                    ps.y != 0f ? worldScale.y / ps.y : localScl.y,
                    ps.z != 0f ? worldScale.z / ps.z : localScl.z);
            }
        }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Vector3 position
        {
            get => parentTransform != null ? parentTransform.TransformPoint(localPos) : localPos;
            set => localPos = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value;
        }

        // World z angle in [0, 360).
        float WorldAngle
        {
            get => Mathf.Normalize360(parentTransform != null ? parentTransform.WorldAngle + localAngle : localAngle);
            set => localAngle = Mathf.Normalize360(parentTransform != null ? value - parentTransform.WorldAngle : value);
        }

        public Quaternion localRotation
        {
            get => Quaternion.Euler(0f, 0f, localAngle);
            set => localAngle = value.eulerAngles.z;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0f, 0f, WorldAngle);
            set => WorldAngle = value.eulerAngles.z;
        }

        public Vector3 localEulerAngles
        {
            get => new Vector3(0f, 0f, localAngle);
            set => localAngle = Mathf.Normalize360(value.z);
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0f, 0f, WorldAngle);
            set => WorldAngle = value.z;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScl) : localScl;

        // Local point to world: scaled, turned, moved.
        public Vector3 TransformPoint(Vector3 p)
        {
            // Unity applies each parent's scale after the child's rotation, so this agrees only
            // while no turned child sits under non-uniform scale, e.g. parent scale (2, 1) with a
            // child turned 90 degrees.
            Vector3 s = Vector3.Scale(lossyScale, p);
            float a = WorldAngle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            return position + new Vector3(s.x * cos - s.y * sin, s.x * sin + s.y * cos, s.z);
        }

        // World point to local; a zero scale component gives 0 there.
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position;
            float a = -WorldAngle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            Vector3 s = lossyScale;
            var r = new Vector3(d.x * cos - d.y * sin, d.x * sin + d.y * cos, d.z);
            return new Vector3(s.x != 0f ? r.x / s.x : 0f, s.y != 0f ? r.y / s.y : 0f, s.z != 0f ? r.z / s.z : 0f);
        }

        // Whether the point lies in a box of that size about center, in this transform's space; a zero scale holds none.
        internal bool BoxHolds(Vector2 point, Vector2 center, Vector2 size)
        {
            Vector3 s = lossyScale;
            Vector3 local = InverseTransformPoint(point);
            return s.x != 0f && s.y != 0f
                && Mathf.Abs(local.x - center.x) <= size.x / 2f && Mathf.Abs(local.y - center.y) <= size.y / 2f;
        }

        // "a/b": a child named a, then its child named b (active or not).
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public int childCount => children.Count;

        // Over a copy, so the loop body may move children.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            // Anchors and pivot play no part here: the value is just the local x and y, while
            // Unity measures it from the anchor reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        // The rect's size in world units before scale.
        public Vector2 sizeDelta { get; set; } = Vector2.one;
    }
}
