// Stand-in for the Unity engine's object model: objects, components, transforms, cloning, the frame loop
// (Awake, Start, FixedUpdate, Update, coroutines), time and scenes. The host registers the build scenes
// with Engine and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        static bool Alive(Object o) => o is not null && !o.destroyed;

        /// <summary>A destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) =>
            Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, (position, rotation));

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) Engine.Destroy(go);
            else if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
        }

        /// <summary>Keeps the object (or a component's object) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The components of that type on active objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.components.OfType<T>().Where(c => c != null && (c as Component).gameObject.activeInHierarchy).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = new Transform();
            Engine.Attach(this, transform);
        }

        public bool activeInHierarchy =>
            !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (!Engine.loading && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>This object and all of its descendants, active or not, depth first.</summary>
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var go in child.gameObject.Tree()) yield return go;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(go => go.components).Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found && found is not null) return found;
            return default;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy && !Engine.loading) Engine.AwakenTree(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform is null ? this : parentTransform.root;

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }

        /// <summary>Moves under a new parent, keeping the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            Attach(newParent);
            position = pos;
            rotation = rot;
            Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            if (!was && gameObject.activeInHierarchy && !Engine.loading) Engine.AwakenTree(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime, smoothDeltaTime, unscaledDeltaTime, time, unscaledTime, timeSinceLevelLoad;
        public static int frameCount;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>The loop that the host drives: build scenes, frames of 1/60 s, coroutines and deferred work.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<(string path, Action create)> scenes = new List<(string, Action)>();
        internal static bool loading;
        internal static int activeScene = -1, pendingScene = -1;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public bool endOfFrame, realtime;
            public float until;
        }

        /// <summary>Forgets every object, scene and pending piece of work.</summary>
        public static void Reset()
        {
            foreach (var go in objects) go.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            objects.Clear(); components.Clear(); behaviours.Clear(); colliders.Clear();
            scenes.Clear(); routines.Clear(); later.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.axes.Clear();
            Input.touch = null;
            AudioListener.volume = 1;
            activeScene = pendingScene = -1;
            Time.timeScale = 1;
            Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = Time.deltaTime = Time.smoothDeltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
        }

        public static void Register(string path, Action create) => scenes.Add((path, create));

        /// <summary>Loads build scene 0.</summary>
        public static void Start() => Load(0);

        /// <summary>Runs work on the next frame, as an outside service answers.</summary>
        internal static void Later(Action action) => later.Add(action);

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (c is Collider col) colliders.Add(col);
        }

        static void Call(Component c, string method)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Console.WriteLine($"Exception in {c.GetType().Name}.{method}: {e.InnerException}"); }
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c is Behaviour { enabled: true }) Call(c, "OnEnable");
        }

        internal static void AwakenTree(GameObject root)
        {
            foreach (var go in root.Tree().ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Awaken(c);
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        internal static void Destroy(GameObject go)
        {
            foreach (var o in go.Tree())
            {
                o.destroyed = true;
                foreach (var c in o.components) c.destroyed = true;
            }
        }

        internal static T Clone<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? place) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            var pairs = map.Where(p => p.Key is Component).ToList();
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            copy.transform.Attach(parent);
            if (place is var (position, rotation)) { copy.transform.position = position; copy.transform.rotation = rotation; }
            if (copy.activeInHierarchy && !loading) AwakenTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children.Where(t => !t.destroyed))
                CopyTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Copies what is serialized: public and [SerializeField] fields, lists and arrays copied.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (!serialized.TryGetValue(from.GetType(), out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
                serialized[from.GetType()] = fields = list.ToArray();
            }
            foreach (var f in fields)
                if (CopyValue(f.GetValue(from), map) is var v && v != Fresh) f.SetValue(to, v);
        }

        static readonly object Fresh = new object();

        /// <summary>The copy of a serialized value, or Fresh for one that the copy makes anew.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: case string _: case ValueType _: return value;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) copy.Add(CopyValue(item, map));
                    return copy;
                default: return Fresh;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Advance(r, false)) routines.Add(r);
            return new Coroutine();
        }

        static bool Advance(Routine r, bool inEndOfFrame)
        {
            if (!r.body.MoveNext()) return false;
            r.frame = Time.frameCount + 1;
            r.endOfFrame = r.realtime = false;
            r.until = 0;
            switch (r.body.Current)
            {
                case WaitForEndOfFrame _: r.endOfFrame = true; if (!inEndOfFrame) r.frame--; break;
                case WaitForSeconds w: r.until = Time.time + w.seconds; break;
                case WaitForSecondsRealtime w: r.realtime = true; r.until = Time.unscaledTime + w.seconds; break;
            }
            return true;
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (r.owner == null) { routines.Remove(r); continue; }
                if (r.endOfFrame != endOfFrame || Time.frameCount < r.frame) continue;
                if ((r.realtime ? Time.unscaledTime : Time.time) < r.until - 1e-4f) continue;
                if (!Advance(r, endOfFrame)) routines.Remove(r);
            }
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = Time.smoothDeltaTime = FrameTime * Time.timeScale;
            Time.unscaledTime += FrameTime;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            var answers = later.ToList();
            later.Clear();
            foreach (var a in answers) a();

            var live = behaviours.ToList();
            foreach (var b in live)
                if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            if (Time.timeScale > 0)
                foreach (var b in live)
                    if (b.started && Live(b)) Call(b, "FixedUpdate");
            foreach (var b in live)
                if (b.started && Live(b)) Call(b, "Update");
            StepRoutines(false);
            DG.Tweening.DOTween.Update();
            StepRoutines(true);
            Input.EndFrame();

            Sweep();
            if (pendingScene >= 0) Load(pendingScene);
        }

        static void Sweep()
        {
            foreach (var go in objects.Where(o => o.destroyed && o.transform.parent is not null && !o.transform.parent.destroyed))
                go.transform.parent.children.Remove(go.transform);
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        static void Load(int index)
        {
            pendingScene = -1;
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.kept).ToList()) Destroy(go);
            Sweep();
            activeScene = index;
            Time.timeSinceLevelLoad = 0;
            int first = objects.Count;
            loading = true;
            try { scenes[index].create(); }
            finally { loading = false; }
            foreach (var go in objects.Skip(first).ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) if (!c.awoken) Awaken(c);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Loads the build scene at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene
        {
            buildIndex = Engine.activeScene,
            name = System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(Engine.activeScene)),
        };
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < Engine.scenes.Count ? Engine.scenes[buildIndex].path : "";
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}
