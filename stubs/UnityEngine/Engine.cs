// Stand-in for the engine's player loop (not the real engine): lifecycle messages found by name,
// Invoke, coroutines, Destroy, Instantiate cloning, scene loading and the frame step the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const int FramesPerSecond = 50;
        public static bool buildingPrefab;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly FrameContext context = new FrameContext();
        static List<MonoBehaviour> sceneWaking;
        static int? pendingScene;
        static float fixedTime;
        public static int activeScene { get; private set; } = -1;

        /// <summary>The start registers what a scene holds; LoadScene builds it.</summary>
        public static void RegisterScene(int buildIndex, Action build) => sceneBuilders[buildIndex] = build;

        /// <summary>Clears every object and timer, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
                Remove(go);
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            activeScene = -1;
            fixedTime = 0;
            Time.Reset();
            Input.Clear();
            Application.isQuitting = false;
            Physics.touching.Clear();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();


        /// <summary>One frame: Start, FixedUpdate and physics, Update, engine parts, timers, end of frame.</summary>
        public static void Frame()
        {
            // Each frame is a fixed 1/50 s of game time scaled by timeScale, so at timeScale 1
            // deltaTime is 0.02 and 50 frames add one second; Unity measures the real time
            // elapsed.
            Time.deltaTime = 1f / FramesPerSecond * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (var mb in Running<MonoBehaviour>().Where(Ready))
                    Message(mb, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            // The frame step sends no LateUpdate message, which Unity sends after Update.
            foreach (var mb in Running<MonoBehaviour>().Where(Ready))
                Message(mb, "Update");
            foreach (var part in Running<Animator>().Where(a => a.enabled))
                part.Tick(Time.deltaTime);
            foreach (var part in Running<AI.NavMeshAgent>().Where(a => a.enabled))
                part.Tick(Time.deltaTime);
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed)
                    Message(call.owner, call.method);
            }
            foreach (var co in coroutines.ToList())
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(co);
                else if (co.resumeAt <= Time.time)
                    Step(co);
            context.Run();
            EndOfFrame();
            Input.Clear();
        }

        /// <summary>The live components of type T on active objects of the loaded scenes.</summary>
        internal static IEnumerable<T> Running<T>() => Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.Where(c => !c.destroyed).OfType<T>().ToList());

        static bool Ready(MonoBehaviour mb) => mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            while (true)
            {
                var pending = Running<MonoBehaviour>().Where(mb => mb.awoken && !mb.started && mb.enabled && !mb.destroyed).ToList();
                if (pending.Count == 0)
                    return;
                foreach (var mb in pending)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            }
        }

        static void EndOfFrame()
        {
            foreach (var item in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(item);
                Remove(item.obj);
            }
            if (pendingScene is int index)
            {
                pendingScene = null;
                foreach (var go in Live().Where(g => g.transform.parent == null && !g.kept))
                    Remove(go);
                LoadNow(index);
            }
            if (Application.isQuitting)
                foreach (var mb in Running<MonoBehaviour>())
                    Message(mb, "OnApplicationQuit");
        }

        internal static void LoadScene(int index) => pendingScene = index;

        /// <summary>Builds a scene at once: the first scene at the start, later ones at the end of a frame.</summary>
        public static void LoadNow(int index)
        {
            sceneWaking = new List<MonoBehaviour>();
            sceneBuilders[index]();
            var waking = sceneWaking;
            sceneWaking = null;
            activeScene = index;
            foreach (var mb in waking.Where(m => !m.destroyed && m.gameObject.activeInHierarchy))
                Wake(mb);
            SceneManagement.SceneManager.RaiseLoaded(index);
        }

        internal static void Created(Component c)
        {
            if (c is not MonoBehaviour mb || c.gameObject.isPrefab)
                return;
            if (sceneWaking != null)
                sceneWaking.Add(mb);
            else if (c.gameObject.activeInHierarchy)
                Wake(mb);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.gameObject.isPrefab || mb.destroyed)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed)
                Message(mb, "OnEnable");
        }

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found))
                return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[key] = found;
        }

        /// <summary>Calls a message by name, with the value where it takes one; an exception is logged and the loop goes on.</summary>
        internal static void Message(MonoBehaviour mb, string name, object value = null)
        {
            var method = value != null ? Find(mb.GetType(), name, 1) : null;
            object[] args = method != null ? new[] { value } : null;
            method ??= Find(mb.GetType(), name, 0);
            if (method == null)
                return;
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName) =>
            coroutines.RemoveAll(co => co.owner == owner && co.methodName == methodName);

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    coroutines.Remove(co);
                    return;
                }
                // Only WaitForSeconds delays a routine here: yielding null, another coroutine or
                // an IEnumerator resumes it next frame, while Unity first runs a yielded routine
                // to its end.
                co.resumeAt = co.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
            }
            catch (Exception e)
            {
                coroutines.Remove(co);
                Debug.LogException(e);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            destroyQueue.Add((obj, Time.time + t));
        }

        static void Remove(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                    Remove(child.gameObject);
                foreach (var c in go.components.ToList())
                    Remove(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            var component = (Component)obj;
            if (component is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy)
                    Message(mb, "OnDisable");
                Message(mb, "OnDestroy");
            }
            component.destroyed = true;
            if (component is not Transform)
                component.gameObject.components.Remove(component);
            invokes.RemoveAll(i => i.owner == component as MonoBehaviour);
        }

        // Unity's serializer never leaves a list, array or serializable class field null.
        internal static void FillDefaults(object target)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null || typeof(Object).IsAssignableFrom(field.FieldType))
                    continue;
                var type = field.FieldType;
                if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (Serializable(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(target, Activator.CreateInstance(type));
            }
        }

        static bool Serializable(Type type) => type.IsClass && type != typeof(string) && (type.IsSerializable ||
            type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        /// <summary>Instantiate: clones the hierarchy, pointing references inside it at the clones.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>();
            bool wasPrefab = buildingPrefab;
            buildingPrefab = true;
            var root = CloneObject(original, map);
            buildingPrefab = wasPrefab;
            root.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform))
                foreach (var field in SerializedFields(pair.Key.GetType()))
                    field.SetValue(pair.Value, Copy(field.GetValue(pair.Key), map));
            if (parent != null)
                root.transform.SetParent(parent, false);
            else
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            var all = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var go in all)
            {
                go.isPrefab = buildingPrefab;
                if (!go.isPrefab)
                    objects.Add(go);
            }
            foreach (var mb in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                Created(mb);
            return root;
        }

        static GameObject CloneObject(GameObject original, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = original.tag, layer = original.layer, activeSelf = original.activeSelf
            };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            if (original.transform is RectTransform rect)
                ((RectTransform)go.transform).sizeDelta = rect.sizeDelta;
            foreach (var c in original.components.Where(c => c is not Transform))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in original.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(Copy(array.GetValue(i), map), i);
                    return copy;
            }
            var type = value.GetType();
            if (!Serializable(type))
                return value;
            if (value is IList list)
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    newList.Add(Copy(item, map));
                return newList;
            }
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in SerializedFields(type))
                field.SetValue(clone, Copy(field.GetValue(value), map));
            return clone;
        }

        // Runs the continuations of awaited calls on the frame loop, as the engine's own context does.
        sealed class FrameContext : SynchronizationContext
        {
            readonly List<(SendOrPostCallback, object)> posted = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted)
                    posted.Add((d, state));
            }

            public void Run()
            {
                List<(SendOrPostCallback d, object state)> now;
                lock (posted)
                {
                    now = posted.ToList();
                    posted.Clear();
                }
                foreach (var (d, state) in now)
                {
                    try { d(state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
