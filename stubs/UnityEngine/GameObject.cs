/* Stand-in for the host engine: a scene object holding a transform and components. */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;

        public GameObject(string name) : this(name, false)
        {
            Attach(new Transform());
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        /// <summary>A bare object without a transform, filled in by the caller.</summary>
        internal GameObject(string name, bool unused)
        {
            this.name = name;
        }

        public Transform transform { get; internal set; }

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return activeFlag && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Only the flag changes in this stub: no OnEnable or OnDisable runs on the object's
        /// behaviours, whereas Unity calls them whenever activation changes whether the object is
        /// active in the hierarchy.
        /// </summary>
        public void SetActive(bool value) => activeFlag = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException(componentType + " is not a component type.");
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform)) return transform;
                return ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            // Awake runs at once here even when the object is inactive, and neither OnEnable nor
            // Start follows; Unity holds back Awake until the object first becomes active, then
            // calls OnEnable, and calls Start before the first Update.
            if (component is MonoBehaviour mb)
            {
                HostLoop.Register(mb);
                HostLoop.Call(mb, "Awake");
            }
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t) transform = t;
        }

        /// <summary>Swaps the plain transform for a RectTransform, keeping its place in the tree.</summary>
        private Transform ReplaceTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.gameObject = this;
            replacement.localScale = old.localScale;
            replacement.children = old.children;
            foreach (Transform child in replacement.children) child.parentTransform = replacement;
            replacement.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = replacement;
            }
            components[components.IndexOf(old)] = replacement;
            transform = replacement;
            old.destroyed = true;
            return replacement;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, found);
            return found.ToArray();
        }

        /// <summary>Depth-first, the object itself before its children.</summary>
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (Component c in go.components)
                if (c is T match) found.Add(match);
            foreach (Transform child in go.transform.children)
                if (includeInactive || child.gameObject.activeFlag) Collect(child.gameObject, includeInactive, found);
        }
    }
}
