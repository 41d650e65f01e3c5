// Stand-in for Unity's core (UnityEngine): objects, components, lifecycle, coroutines, scenes,
// time and input, run headless by host/. Not Unity: only what src/ and host/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        static int ids;
        readonly int id = ++ids;
        internal bool destroyed;
        public string name { get; set; }

        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) =>
            a is not null && !a.destroyed || b is not null && !b.destroyed ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroys a GameObject at once and does nothing for any other object. Unity also destroys
        /// components and assets, and delays destruction until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject g) Engine.Destroy(g); }

        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace = false) =>
            Engine.Clone(original, parent, instantiateInWorldSpace, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, null, false, t => { t.position = position; t.rotation = rotation; });

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive = FindObjectsInactive.Exclude) where T : Object =>
            Engine.Find<T>(findObjectsInactive == FindObjectsInactive.Include);

        public static T FindAnyObjectByType<T>() where T : Object => Engine.Find<T>(false);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool inScene = !Engine.assets;
        internal bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)Attach(new RectTransform());
            if (inScene) Engine.roots.Add(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Activate(this, value);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            if (c is MonoBehaviour m && inScene && !Engine.building && activeInHierarchy) Engine.Wake(m);
            return c;
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (inScene) Engine.all.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T c) return c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Setting enabled only flips the flag here. In Unity it also calls OnEnable or OnDisable
        /// on an active object.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new instance is named after its type here, whereas Unity gives it an empty name.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 local;
        [SerializeField] Vector3 euler;
        [SerializeField] Vector3 scale = Vector3.one;

        public Transform parent => parentTransform;
        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 position
        {
            // The world position is the parent's position plus the local one, ignoring the
            // parent's rotation and scale, which Unity applies.
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 eulerAngles { get => euler; set => euler = value; }
        /// <summary>
        /// The rotation is just the object's own Euler angles; unlike Unity, it is not combined
        /// with the parents' rotations.
        /// </summary>
        public Quaternion rotation { get => new Quaternion { eulerAngles = euler }; set => euler = value.eulerAngles; }
        public Quaternion localRotation { get => rotation; set => rotation = value; }

        internal List<Transform> Siblings => parent?.children ?? (go.inScene ? Engine.roots : new List<Transform>());

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            bool was = go.activeInHierarchy;
            Siblings.Remove(this);
            parentTransform = parent;
            Siblings.Add(this);
            if (worldPositionStays) position = world;
            if (was != go.activeInHierarchy) Engine.Activate(go, !was);
        }

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    // Every object's transform is a RectTransform whose anchors and pivot sit at the centre, so
    // anchoredPosition is localPosition.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 size = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Rect rect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
    }

    public class YieldInstruction
    {
        internal virtual Func<bool> Begin() => () => true;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
        internal override Func<bool> Begin()
        {
            double end = Engine.now + seconds - 1e-6;
            return () => Engine.now >= end;
        }
    }

    internal sealed class WaitUntilTrue : YieldInstruction
    {
        readonly Func<bool> done;
        internal WaitUntilTrue(Func<bool> done) { this.done = done; }
        internal override Func<bool> Begin() => done;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> ready;
        internal bool done;

        internal override Func<bool> Begin() => () => done;

        // Runs to the next yield; a yielded IEnumerator runs to its end first.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more = false;
                if (!Engine.Try(() => more = top.MoveNext())) { done = true; return; }
                if (!more) { stack.Pop(); done = stack.Count == 0; continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                if (top.Current is YieldInstruction wait) { ready = wait.Begin(); return; }
                long frame = Engine.frame;
                ready = () => Engine.frame > frame;
                return;
            }
        }
    }

    internal static class Engine
    {
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool assets, building, quit;
        internal static string scene, pending;
        internal static long frame;
        internal const float dt = 1f / 60;
        internal static double now => frame / 60.0;

        internal static T Find<T>(bool inactive) where T : Object =>
            all.Where(c => inactive || c.go.activeInHierarchy).OfType<T>().FirstOrDefault();

        // Logs an exception of a script callback, as Unity does, and tells whether none was thrown.
        internal static bool Try(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n')[0]);
                return false;
            }
        }

        internal static void Invoke(Component target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) Try(() => method.Invoke(target, null));
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Invoke(m, "Awake"); }
            if (m.enabled && m.go.activeInHierarchy) Invoke(m, "OnEnable");
        }

        internal static void Activate(GameObject g, bool on)
        {
            if (!g.inScene || building) return;
            foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (on) Wake(m);
                else
                {
                    routines.ForEach(r => r.done |= r.owner == m);
                    if (m.awoken && m.enabled) Invoke(m, "OnDisable");
                }
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.go.active) Activate(child.go, on);
        }

        internal static void Destroy(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) Activate(g, false);
            g.transform.Siblings.Remove(g.transform);
            MarkDestroyed(g);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) { c.destroyed = true; all.Remove(c); }
            foreach (var child in g.transform.children) MarkDestroyed(child.go);
        }

        // Copies the hierarchy and the public and [SerializeField] fields of each component;
        // references into the copied hierarchy point at the copies.
        internal static GameObject Clone(GameObject original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            place?.Invoke(copy.transform);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (copy.activeInHierarchy) Activate(copy, true);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.active = original.active;
            map[original] = g;
            map[original.transform] = g.transform;
            foreach (var c in original.components.Skip(1))
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in original.transform.children) Copy(child.go, g.transform, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is IList list && value is not Array)
            {
                var copied = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copied.Add(Remap(item, map));
                return copied;
            }
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            routines.Add(c);
            c.Step();
            return c;
        }

        // One frame: Start, then the input, Update, coroutines, tweens and a pending scene load.
        internal static void Frame(Action input)
        {
            frame++;
            foreach (var m in all.OfType<MonoBehaviour>().ToArray())
                if (!m.started && m.awoken && m.isActiveAndEnabled) { m.started = true; Invoke(m, "Start"); }
            if (input != null) Try(input);
            foreach (var m in all.OfType<MonoBehaviour>().Where(m => m.started && m.isActiveAndEnabled).ToArray())
                if (m.isActiveAndEnabled) Invoke(m, "Update");
            foreach (var r in routines.ToArray())
                if (!r.done && r.ready()) r.Step();
            routines.RemoveAll(r => r.done);
            DG.Tweening.DOTween.Step(dt);
            if (pending != null) Load(pending);
        }

        internal static void Load(string name)
        {
            pending = null;
            foreach (var root in roots.ToArray()) Destroy(root.go);
            DG.Tweening.DOTween.KillAll();
            routines.Clear();
            scene = name;
            building = true;
            scenes[name]();
            building = false;
            foreach (var m in all.OfType<MonoBehaviour>().ToArray())
                if (m.go.activeInHierarchy) Wake(m);
        }
    }
}
