// A plain stand-in for the Unity engine's API: objects, components, transforms, prefabs and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Host.Destroy(obj, t);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.scene.Cast<Object>().Concat(Host.Components()).OfType<T>().ToArray();

        /// <summary>Clones a GameObject with its children and components, as Unity does.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject Copy(GameObject from, Transform parent)
            {
                var to = new GameObject(from.name) { layer = from.layer };
                to.transform.parent = parent;
                map[from] = to;
                foreach (var c in from.components)
                {
                    var clone = c is Transform ? to.transform : to.Attach((Component)Activator.CreateInstance(c.GetType()));
                    map[c] = clone;
                    pairs.Add((c, clone));
                }
                foreach (var child in from.transform.children.ToList()) Copy(child.gameObject, to.transform);
                return to;
            }
            // Only a GameObject can be cloned here, because a component passed in fails this cast;
            // Unity clones the component's whole GameObject and returns the copied component.
            var root = Copy((GameObject)(Object)original, null);
            root.name += "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            return (T)(Object)root;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Copies only public fields that are not readonly; Unity also copies private fields
            // marked SerializeField.
            foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (!f.IsInitOnly) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // Arrays, lists and [Serializable] classes are copied for each clone; references into the
        // cloned hierarchy point at the clones; anything else is kept.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map));
                    return list;
            }
            var t = v.GetType();
            if (!t.IsClass || t == typeof(string) || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var copy = Activator.CreateInstance(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Host.scene.Add(this);
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Matches the whole name across all scene objects, children included; Unity also reads a
        /// name containing '/' as a path.
        /// </summary>
        public static GameObject Find(string name) => Host.scene.FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    /// <summary>Position in the world and relative to a parent; the z angle is the only one turned.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // Adds only the parent's position, ignoring the parent's rotation and scale, which
            // Unity also applies to world position.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 right
        {
            // Write-only here, and it sets only the z angle; Unity's right can also be read.
            set => rotation = Quaternion.Euler(new Vector3(0, 0, MathF.Atan2(value.y, value.x) * 180f / MathF.PI));
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Finds only what Host.Asset registered under a name, not assets from Resources folders as
        /// Unity does; an unknown name gives null.
        /// </summary>
        public static Object Load(string name) => Host.resources.TryGetValue(name, out var o) ? o : null;
    }
}
