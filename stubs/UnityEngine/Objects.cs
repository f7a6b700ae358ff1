// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): no drawing and no physics, only what the game's scripts call, behaving as Unity does
// where the game depends on it (fake null after Destroy, Instantiate of whole hierarchies, lifecycle).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is null ? destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public static implicit operator bool(Object o) => o != null;
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (o == null) return;
            // Destruction happens at once, so the object compares equal to null right after this
            // call; Unity's Destroy takes effect only at the end of the current frame.
            if (o is GameObject g) Engine.DestroyObject(g);
            else if (o is Component c) { c.gameObject.components.Remove(c); Engine.Dispose(c); }
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o is Component c ? c.gameObject : o as GameObject;
            if (g != null) g.transform.root.gameObject.keep = true;
        }

        /// <summary>
        /// A component passed here fails the cast; Unity's Instantiate also accepts a component,
        /// clones its whole object and returns the copy's component.
        /// </summary>
        public static Object Instantiate(Object original) => Engine.Clone((GameObject)original);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isAsset, keep;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform; Unity gives new GameObject(name) a plain
            // Transform.
            transform = new RectTransform();
            transform.owner = this;
            components.Add(transform);
            Engine.scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            Engine.MainThreadOnly("SetActive");
            if (destroyed || active == value) return;
            bool was = activeInHierarchy;
            active = value;
            // Neither OnEnable nor OnDisable is sent when activation changes; Unity sends both.
            if (!was && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Engine.FillSerialized(c);
            components.Add(c);
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName);
        }

        /// <summary>
        /// Only whole names match; Unity's GameObject.Find also accepts a path with '/'.
        /// </summary>
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        /// <summary>
        /// An undefined tag gives null in this stub; Unity throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            // Parent rotation and scale are ignored; Unity's world position applies both.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
        public void Rotate(Vector3 euler) => localEulerAngles += euler;

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            if (!was && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        /// <summary>A path of child names, "a/b"; direct children only at each step, inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public static void print(object message) => Debug.Log(message);

        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
            m?.Invoke(this, args);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
