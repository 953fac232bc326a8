// Stand-in for Unity: objects, their hierarchy and lifecycle, and the host's frame loop (Engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        public HideFlags hideFlags;
        internal bool destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy() => (Object)MemberwiseClone();
        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>Clones a GameObject with its children and components; references into its hierarchy are pointed at the clone's.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Unlike Unity, only a GameObject may be passed: a component fails this cast, whereas
            // Unity clones the component's object and returns the matching component. The clone
            // also keeps the original's name, without the "(Clone)" that Unity adds.
            GameObject clone = ((GameObject)(Object)original).CloneTree(map, null);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mine))
                            f.SetValue(c, mine);
            Engine.roots.Add(clone);
            Engine.Refresh(clone);
            return (T)(Object)clone;
        }

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => obj.DestroyNow();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool _Active = true;

        public Transform transform { get; private set; }
        public bool activeSelf => _Active;
        public bool activeInHierarchy => _Active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A RectTransform among the components replaces the Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            foreach (Type type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
            Engine.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; ++i)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        public void SetActive(bool value)
        {
            _Active = value;
            Engine.Refresh(this);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var go = (GameObject)Copy();
            map[this] = go;
            go.components = components.Select(c =>
            {
                var copy = (Component)c.Copy();
                copy.gameObject = go;
                copy.awoken = copy.live = copy.started = false;
                map[c] = copy;
                return copy;
            }).ToList();
            go.transform = (Transform)map[transform];
            go.transform.children = new List<Transform>();
            go.transform.parentTransform = parent;
            parent?.children.Add(go.transform);
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(map, go.transform);
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            _Active = false;
            Engine.Refresh(this);
            transform.Detach();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components)
                c.destroyed = true;
            destroyed = true;
        }
    }

    public class Component : Object
    {
        internal bool awoken, live, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal virtual bool isEnabled => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            // No OnDestroy is sent here, whereas Unity calls it on a destroyed script; only
            // OnDisable is sent, and only when the component was live.
            if (live)
            {
                live = false;
                Engine.Send(this, "OnDisable");
            }
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool _Enabled = true;
        internal override bool isEnabled => _Enabled;

        public bool enabled
        {
            get => _Enabled;
            set { _Enabled = value; Engine.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform parent)
        {
            // Only the world position is kept; localRotation and localScale are left unchanged,
            // whereas Unity's SetParent keeps the world rotation and scale as well.
            Vector3 world = position;
            Detach();
            parentTransform = parent;
            if (parent is null)
                Engine.roots.Add(gameObject);
            else
                parent.children.Add(this);
            position = world;
            Engine.Refresh(gameObject);
        }

        internal void Detach()
        {
            if (parentTransform is null)
                Engine.roots.Remove(gameObject);
            else
                parentTransform.children.Remove(this);
            parentTransform = null;
        }

        Matrix4x4 localMatrix => Matrix4x4.TRS(localPosition, localRotation, localScale);

        public Matrix4x4 localToWorldMatrix =>
            parentTransform is null ? localMatrix : Matrix4x4.Multiply(parentTransform.localToWorldMatrix, localMatrix);

        internal Quaternion rotation => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;

        /// <summary>A world point in this transform's own space.</summary>
        Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * ((parentTransform is null ? world : parentTransform.InverseTransformPoint(world)) - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        /// <summary>Turns by Euler angles in local space.</summary>
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 _Size;

        /// <summary>The rect's size, centred on its pivot.</summary>
        public Rect rect => new Rect(-_Size.x / 2f, -_Size.y / 2f, _Size.x, _Size.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                _Size.x = size;
            else
                _Size.y = size;
        }

        public Vector2 anchoredPosition
        {
            // Here this is simply the local position's x and y, with no anchors; in Unity it is
            // measured from the anchors' reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    /// <summary>
    /// Host only: does the engine's part. Frame runs one frame: Time, then every Start that is due,
    /// then Updates, parents before children and components in the order added, then deferred Destroys
    /// and key edges. Reset empties the scene for a new show.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> _Messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.elapsed += deltaTime;
            var running = new List<Component>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, running);
            foreach (Component c in running.Where(c => c.live && !c.started))
            {
                c.started = true;
                Send(c, "Start");
            }
            foreach (Component c in running.Where(c => c.live))
                Send(c, "Update");
            foreach (Object o in doomed.ToArray())
                o.DestroyNow();
            doomed.Clear();
            Input.EndFrame();
        }

        public static void Reset()
        {
            roots.Clear();
            doomed.Clear();
            Time.elapsed = 0d;
            Input.held.Clear();
            Input.EndFrame();
            Application.quitAsked = false;
        }

        static void Collect(GameObject go, List<Component> running)
        {
            running.AddRange(go.components.Where(c => c.live));
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, running);
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Refresh(c);
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        /// <summary>Sends Awake the first time the component's object is active, then OnEnable or OnDisable as it comes and goes.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed)
                return;
            if (c.gameObject.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool live = c.gameObject.activeInHierarchy && c.isEnabled;
            if (live != c.live)
            {
                c.live = live;
                Send(c, live ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Calls the first method of that name found on the class or its bases, at any access level.</summary>
        internal static void Send(Component c, string message)
        {
            Type type = c.GetType();
            if (!_Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                _Messages[(type, message)] = method;
            }
            method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
