/* Stand-in for the host engine: components, behaviours and the transform hierarchy. */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override string GetName() => gameObject != null ? gameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (gameObject != null) gameObject.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>Awake runs when added; HostLoop.RunFrame calls Update each frame.</summary>
    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        protected internal Transform()
        {
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            // Unity throws a UnityException with this message for an index out of range; this stub
            // throws ArgumentOutOfRangeException instead, so a catch for UnityException will not
            // see it.
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>There is no world space here, so both forms keep the local values.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform)) return;
            for (Transform t = parent; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                    return;
                }
            }
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        /// <summary>Direct child by name, or a path of names separated by '/'; inactive children count.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The parent's rect size, or zero when the parent is not a RectTransform.</summary>
        private Vector2 ParentSize => parentTransform is RectTransform p ? p.rect.size : Vector2.zero;

        /// <summary>Local rectangle around the pivot, sized from the parent, the anchors and sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Lower-left corner relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 shift = value - offsetMin;
                sizeDelta -= shift;
                anchoredPosition += Vector2.Scale(shift, Vector2.one - pivot);
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 shift = value - offsetMax;
                sizeDelta += shift;
                anchoredPosition += Vector2.Scale(shift, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDelta;
            delta[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = delta;
        }
    }
}
