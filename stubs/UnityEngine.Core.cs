// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour with Instantiate and Destroy. The engine is not rebuilt here; this
// plain part lets the game's scripts run, and EngineLoop (UnityEngine.Loop.cs) drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);

        public static T FindObjectOfType<T>() where T : Component =>
            EngineLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, (position, rotation));

        // Clones the object tree with its components' serialized fields; references into the
        // cloned tree are pointed at the clones. Awake runs on the clones once all are in place.
        static T Clone<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? pose) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            if (pose != null) {
                copy.transform.position = pose.Value.position;
                copy.transform.rotation = pose.Value.rotation;
            }
            // Awake runs on every cloned behaviour, even on inactive objects; Unity defers Awake
            // until an object first becomes active.
            foreach (var c in map.Values.OfType<MonoBehaviour>().ToList()) {
                EngineLoop.Call(c, "Awake");
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1)) {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (var child in source.transform.children) {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Private fields are copied whether or not they carry SerializeField, and
                    // lists and plain classes keep the clone's own; Unity copies only public or
                    // SerializeField fields and also deep-copies lists and Serializable classes.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !Serializable(f.FieldType)) { continue; }
                    object value = f.GetValue(from);
                    if (value is Object o && o != null && map.TryGetValue(o, out var mapped)) {
                        value = mapped;
                    } else if (value is Array array) {
                        var copied = (Array)array.Clone();
                        for (int i = 0; i < copied.Length; i++) {
                            if (copied.GetValue(i) is Object e && e != null && map.TryGetValue(e, out var m)) { copied.SetValue(m, i); }
                        }
                        value = copied;
                    }
                    f.SetValue(to, value);
                }
            }
        }

        // What the engine would serialize: plain values, engine structs, object references and
        // arrays of them. Subjects, events and other runtime objects keep the clone's own.
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsValueType && t.Namespace == "UnityEngine")
            || (t.IsArray && Serializable(t.GetElementType()));
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly List<IDisposable> disposeOnDestroy = new List<IDisposable>();
        /// <summary>
        /// Any tag string is taken here; Unity throws when a tag is set that isn't defined.
        /// </summary>
        public string tag = "Untagged";
        bool active = true;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            EngineLoop.objects.Add(this);
            foreach (var t in components.Where(t => t != typeof(RectTransform))) { AddComponent(t); }
        }

        // The transform is always the first component.
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes: no OnEnable, OnDisable or deferred Awake runs, as they do in
        /// Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour b) { EngineLoop.behaviours.Add(b); }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type));
            // Awake runs at once here even if the object is inactive; Unity waits until the object
            // is active.
            if (c is MonoBehaviour b) { EngineLoop.Call(b, "Awake"); }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) { return; }
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToList()) { Collect(child.gameObject, found, includeInactive); }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) { return c; }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it calls no OnEnable or OnDisable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
    }

    public enum Space { World, Self }

    // Positions compose by offset only: a parent's rotation and scale don't move its children.
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) { position = world; }
        }

        public Vector3 position {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        /// <summary>
        /// The world rotation is just the local one here; Unity multiplies in the parents'
        /// rotations.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// relativeTo is ignored and the move is always along world axes; with Space.Self, Unity
        /// turns the move by the object's rotation first.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) { position += translation; }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // A rect's size is sizeDelta plus the anchored share of its parent's size, as in the engine.
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Rect rect {
            get {
                var size = sizeDelta;
                if (parent is RectTransform p) {
                    var share = anchorMax - anchorMin;
                    size += new Vector2(p.rect.width * share.x, p.rect.height * share.y);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
    }

    public class Camera : Behaviour
    {
        // The enabled camera on an active object tagged MainCamera.
        public static Camera main => EngineLoop.objects
            .Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
