/* Stand-in for the host engine: the base of every engine object, with cloning and destruction. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id;
        private string _name = string.Empty;
        internal bool destroyed;

        public Object()
        {
            _id = ++_nextId;
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value;

        /// <summary>True for a null reference and for an object that has been destroyed.</summary>
        internal static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() => _id;

        public override string ToString() => (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")";

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return CloneTree(original, parent);
        }

        /// <summary>
        /// Destruction is immediate in this stub: the object leaves its parent's child list, is
        /// flagged destroyed and gets OnDestroy before Destroy returns. Unity only marks the object
        /// and finishes after the current frame's updates, so until then it stays in the hierarchy
        /// and still compares as alive.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t != null && t.parentTransform != null)
                {
                    t.parentTransform.children.Remove(t);
                    t.parentTransform = null;
                }
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour mb) HostLoop.Call(mb, "OnDestroy");
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) HostLoop.Call(mb, "OnDestroy");
            }
        }

        /// <summary>A memberwise copy gets its own identity and is alive.</summary>
        private void Renew()
        {
            _id = ++_nextId;
            destroyed = false;
        }

        private static GameObject CloneTree(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ByReference.Instance);
            GameObject clone = CopyObject(original, map);
            clone.name = original.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);

            var behaviours = new List<MonoBehaviour>();
            foreach (Object copy in map.Values)
            {
                if (!(copy is Component c) || c is Transform) continue;
                Remap(c, map);
                if (c is MonoBehaviour mb) behaviours.Add(mb);
            }
            foreach (MonoBehaviour mb in behaviours) HostLoop.Register(mb);
            // Every copied behaviour gets Awake here, including those on inactive objects, and no
            // OnEnable follows; Unity awakens only behaviours whose objects are active in the
            // hierarchy.
            foreach (MonoBehaviour mb in behaviours) HostLoop.Call(mb, "Awake");
            return clone;
        }

        private static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.activeFlag = source.activeFlag;
            map[source] = go;
            foreach (Component c in source.components)
            {
                // The memberwise copy keeps every field, including private ones that Unity does
                // not serialize; Unity's Instantiate leaves those at their defaults. Reference
                // fields other than engine objects, events and their arrays or lists stay shared
                // with the original here, while Unity copies serializable ones.
                var copy = (Component)c.MemberwiseClone();
                copy.Renew();
                copy.gameObject = go;
                if (copy is Transform t)
                {
                    t.parentTransform = null;
                    t.children = new List<Transform>();
                    go.transform = t;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyObject(child.gameObject, map).transform;
                childCopy.parentTransform = go.transform;
                go.transform.children.Add(childCopy);
            }
            return go;
        }

        /// <summary>
        /// Points the copy's references into the original tree at the copy's own parts; arrays and
        /// lists of engine objects get fresh containers, and events get their own listener list.
        /// </summary>
        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value == null || field.FieldType.IsValueType) continue;
                    object mapped = RemapValue(value, map);
                    if (!ReferenceEquals(mapped, value)) field.SetValue(copy, mapped);
                }
            }
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out Object to) ? to : obj;
            if (value is UnityEventBase evt) return evt.Copy();
            Type type = value.GetType();
            if (value is Array array && typeof(Object).IsAssignableFrom(type.GetElementType()) && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(RemapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(item == null ? null : RemapValue(item, map));
                return copy;
            }
            return value;
        }

        private sealed class ByReference : IEqualityComparer<Object>
        {
            public static readonly ByReference Instance = new ByReference();
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
