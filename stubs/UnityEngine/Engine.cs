// Stand-in for the Unity engine's player loop: the frame step (Start, Update, coroutines, Invoke),
// scene loading through a registered builder, Instantiate's cloning, Destroy, and the main thread's
// synchronization context, whose posts run in the next frame, as Unity's does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal object waitingOn;
        internal int frameStarted;
        internal bool done;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<int, (Action build, Action wire)> builders = new Dictionary<int, (Action, Action)>();
        static readonly MainThreadContext context = new MainThreadContext();
        static Thread mainThread;
        static int? pendingScene;
        static int frame;
        static bool building;

        /// <summary>Exceptions that scripts threw inside a frame; Unity logs them and goes on, and so does this.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;
        public static List<GameObject> Roots => scene.Where(g => g.transform.parent == null).ToList();

        /// <summary>The builder makes the scene's objects, which are awoken together once it returns; then wire runs.</summary>
        public static void RegisterScene(int index, Action build, Action wire = null) => builders[index] = (build, wire);

        /// <summary>Destroys every object, kept ones too, and forgets pending work: a new start of the app.</summary>
        public static void Reset()
        {
            foreach (GameObject g in scene.Where(g => g.transform.parent == null).ToList()) DestroyObject(g);
            routines.Clear();
            invokes.Clear();
            pendingScene = null;
            Time.timeScale = 1;
            Time.time = 0;
            Errors.Clear();
            QuitRequested = false;
        }

        public static void LoadSceneNow(int index)
        {
            Run(() =>
            {
                foreach (GameObject g in scene.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyObject(g);
                building = true;
                int first = scene.Count;
                try { builders[index].build(); }
                finally { building = false; }
                foreach (GameObject g in scene.Skip(first).Where(g => g.transform.parent == null).ToList()) AwakeTree(g);
                builders[index].wire?.Invoke();
            });
        }
        internal static void RequestScene(int index) => pendingScene = index;

        /// <summary>Runs one frame of the given length in seconds (scaled by Time.timeScale).</summary>
        public static void Step(float seconds) => Run(() => Frame(seconds));

        /// <summary>Steps frames of the given length until the simulated seconds have passed.</summary>
        public static void Advance(float seconds, float frameLength = 0.05f)
        {
            for (float t = 0; t < seconds; t += frameLength) Step(frameLength);
        }

        /// <summary>Runs code on the main thread, as a click or a frame does: the calling thread is the main
        /// thread, with Unity's synchronization context.</summary>
        public static void Run(Action action)
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try { Guard(action); }
            finally { SynchronizationContext.SetSynchronizationContext(before); }
        }

        /// <summary>Unity's engine calls throw on any other thread than the main one.</summary>
        internal static void MainThreadOnly(string call)
        {
            // In this stub only calls that invoke this check can throw off the main thread, and
            // before the first Run nothing throws; Unity knows its main thread from the start.
            if (mainThread != null && Thread.CurrentThread != mainThread)
                throw new UnityException(call + " can only be called from the main thread.");
        }

        static void Frame(float seconds)
        {
            frame++;
            if (pendingScene is int index)
            {
                pendingScene = null;
                LoadSceneNow(index);
            }
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            context.Drain();
            List<MonoBehaviour> live = Behaviours().ToList();
            // Start goes to every awakened behaviour that has not started, even a disabled one;
            // Unity calls Start only on enabled scripts, in their first enabled frame.
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Guard(() => b.Call("Start"));
            }
            foreach (MonoBehaviour b in live.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Guard(() => b.Call("Update"));
            foreach (Coroutine c in routines.ToList())
                if (!c.done && Ready(c)) Advance(c);
            routines.RemoveAll(c => c.done);
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.owner != null) Guard(() => call.owner.Call(call.method));
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            scene.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().Where(b => b.awakened).ToList());

        /// <summary>Sends a lifecycle message, such as OnApplicationPause, to every live behaviour.</summary>
        public static void Broadcast(string message, params object[] args) =>
            Run(() => { foreach (MonoBehaviour b in Behaviours().ToList()) Guard(() => b.Call(message, args)); });

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Errors.Add(e);
                Debug.LogError(e.ToString());
            }
        }

        internal static void Awake(Component c)
        {
            if (building || !(c is MonoBehaviour b) || b.awakened) return;
            b.awakened = true;
            Guard(() => b.Call("Awake"));
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList()) Awake(c);
            foreach (Transform child in g.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        /// <summary>Takes a built object out of the scene: it becomes an asset, as a prefab is.</summary>
        public static GameObject MakeAsset(GameObject g)
        {
            g.isAsset = true;
            ForTree(g, o => scene.Remove(o));
            return g;
        }

        static void ForTree(GameObject g, Action<GameObject> action)
        {
            action(g);
            foreach (Transform child in g.transform.children.ToList()) ForTree(child.gameObject, action);
        }

        internal static void DestroyObject(GameObject g)
        {
            ForTree(g, o =>
            {
                o.destroyed = true;
                scene.Remove(o);
                foreach (Component c in o.components) Dispose(c);
            });
            g.transform.parent?.children.Remove(g.transform);
        }

        internal static void Dispose(Component c)
        {
            if (c is MonoBehaviour b && b.awakened)
            {
                // OnDisable is sent whenever the behaviour is enabled, even on an inactive object;
                // Unity sends it only to behaviours that are both enabled and active.
                if (b.enabled) Guard(() => b.Call("OnDisable"));
                Guard(() => b.Call("OnDestroy"));
            }
            c.destroyed = true;
        }

        /// <summary>Unity's serializer gives every public list and string field of a new component a value.</summary>
        internal static void FillSerialized(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList()) CopyFields(pair.Key, pair.Value, map);
            AwakeTree(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            // Every copy keeps its original's name, the root included; Unity's Instantiate adds
            // "(Clone)" to the root's name.
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    // A UnityEvent field becomes a new empty event, so listeners set on the
                    // original are lost; Unity's Instantiate copies an event's serialized
                    // persistent listeners.
                    if (value is Events.UnityEvent) value = Activator.CreateInstance(value.GetType());
                    else if (value is IList list && f.FieldType.IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) copy.Add(item != null && map.TryGetValue(item, out object m) ? m : item);
                        value = copy;
                    }
                    else if (value != null && map.TryGetValue(value, out object mapped)) value = mapped;
                    f.SetValue(to, value);
                }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var c = new Coroutine { owner = owner, body = body };
            Advance(c);
            if (!c.done) routines.Add(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
            {
                c.done = true;
                return false;
            }
            switch (c.waitingOn)
            {
                case WaitForSeconds w: return Time.time >= w.until;
                case WaitUntil u: return u.predicate();
                case Coroutine inner: return inner.done;
                case WWW www: return www.isDone;
                default: return frame > c.frameStarted;
            }
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.body.MoveNext());
            if (!more)
            {
                c.done = true;
                return;
            }
            c.waitingOn = c.body.Current;
            c.frameStarted = frame;
            if (c.waitingOn is WaitForSeconds w) w.until = Time.time + w.seconds;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));
            public void Drain()
            {
                while (queue.TryDequeue(out var post)) Guard(() => post.callback(post.state));
            }
        }
    }
}
