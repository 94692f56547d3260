// Stand-in for the Unity engine (not Unity itself): objects, components and the script lifecycle.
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
        public virtual string name { get; set; }

        // As in Unity, a destroyed object equals null and is false.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static void Destroy(Object obj) => Host.destroyQueue.Add(obj);

        /// <summary>
        /// The mark goes on the root of any object here; Unity applies DontDestroyOnLoad only to
        /// root objects and components on them, and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => Host.Root(target as GameObject ?? ((Component)target).gameObject).kept = true;

        /// <summary>
        /// The rotation argument is ignored here, while Unity gives the copy that rotation; and
        /// only a GameObject can be copied, whereas Unity also takes a component and returns the
        /// matching component of the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Host.Clone(original as GameObject, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every declared instance field is copied here, serialized or not; Unity
                        // copies only serialized fields, so other fields of a Unity copy keep
                        // their initial values.
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                    }
            copy.transform.position = position;
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>()) behaviour.Wake();
            return (T)(Object)copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept, prefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Host.Activation(this, value);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Host.Hierarchy(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        // Calls the named method, private or not, on every behaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no behaviour has is skipped silently here, unlike Unity, whose default
            // SendMessageOptions.RequireReceiver logs an error.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
                behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal Vector3 local;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? local : parentTransform.TransformPoint(local);
            set => local = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        // The world position stays when the parent changes, as in Unity.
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

        public Transform GetChild(int index) => children[index];

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = local + Rotate(Vector3.Scale(point, localScale), localEulerAngles);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = (parentTransform == null ? point : parentTransform.InverseTransformPoint(point)) - local;
            p = Rotate(p, -localEulerAngles, true);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        /// <summary>
        /// Unity's Translate moves along the object's axes in world space, which include the
        /// parents' rotation; this stub turns the step by the transform's own angles only.
        /// </summary>
        public void Translate(Vector3 translation) => position += Rotate(translation, localEulerAngles);

        // Unity's order: z, then x, then y (reversed for the inverse).
        static Vector3 Rotate(Vector3 v, Vector3 e, bool inverse = false)
        {
            if (e == Vector3.zero) return v;
            float r = Mathf.Deg2Rad;
            if (!inverse) return RotY(RotX(RotZ(v, e.z * r), e.x * r), e.y * r);
            return RotZ(RotX(RotY(v, e.y * r), e.x * r), e.z * r);
        }

        static Vector3 RotZ(Vector3 v, float a) => new Vector3(v.x * MathF.Cos(a) - v.y * MathF.Sin(a), v.x * MathF.Sin(a) + v.y * MathF.Cos(a), v.z);
        static Vector3 RotX(Vector3 v, float a) => new Vector3(v.x, v.y * MathF.Cos(a) - v.z * MathF.Sin(a), v.y * MathF.Sin(a) + v.z * MathF.Cos(a));
        static Vector3 RotY(Vector3 v, float a) => new Vector3(v.x * MathF.Cos(a) + v.z * MathF.Sin(a), v.y, -v.x * MathF.Sin(a) + v.z * MathF.Cos(a));
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    if (value) behaviour.Wake();
                    else behaviour.Disable();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, running;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine.End();

        public void StopAllCoroutines() => Host.StopCoroutines(this);

        // Awake once, then OnEnable while active and enabled; a scene being filled waits for its end.
        internal void Wake()
        {
            if (destroyed || gameObject.destroyed || Host.Root(gameObject).prefab || Host.filling && !awoken) return;
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (enabled && !running && gameObject.activeInHierarchy)
            {
                running = true;
                Call("OnEnable");
            }
        }

        internal void Disable()
        {
            if (!running) return;
            running = false;
            Call("OnDisable");
        }

        internal bool Has(string methodName) => Method(GetType(), methodName) != null;

        // Calls a message by name, private or not; an exception is printed and the frame goes on.
        internal void Call(string methodName, object value = null)
        {
            var method = Method(GetType(), methodName);
            if (method == null) return;
            try
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static MethodInfo Method(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var found)) return found;
                for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                return methods[(type, name)] = found;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
