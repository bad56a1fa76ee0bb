// Stand-in for the Unity engine's GameObject: components, activation, tags, messages and scene look-ups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal bool _keepOnLoad;
        internal readonly int _seq;
        readonly Transform _transform;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag that
        /// is not defined is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool _)
        {
            this.name = name;
            _seq = Engine.Register(this);
            _transform = new Transform();
            AttachComponent(_transform, false);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        internal bool InScene => !_destroyed && !_transform.root.gameObject._prefab;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.HierarchyActivationChanged(this, was);
        }

        internal void AttachComponent(Component c, bool runLifeCycle)
        {
            c._go = this;
            _components.Add(c);
            if (c is Behaviour b)
            {
                Engine.RegisterBehaviour(b);
                if (runLifeCycle) Engine.Activate(b);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c, true);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in _components) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var ch in _transform._children)
            {
                var r = ch.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed && Messages.Send(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool absolute = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.SceneObjects(false))
            {
                if (go.name != parts[0]) continue;
                if (absolute && go._transform._parent != null) continue;
                var t = go._transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    foreach (var ch in t._children) if (ch.name == parts[i] && ch.gameObject.activeInHierarchy) { next = ch; break; }
                    t = next;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined simply matches nothing and gives null in this stub, unlike
            // Unity, which throws for it.
            foreach (var go in Engine.SceneObjects(false)) if (go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            // Here, too, a tag that is not defined gives an empty array rather than the exception
            // Unity throws.
            foreach (var go in Engine.SceneObjects(false)) if (go.tag == tag) l.Add(go);
            return l.ToArray();
        }
    }

    // Calls a script's method by name the way the engine's messages do (public or private, 0 or 1 argument).
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue((type, name), out var r)) return r;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                            && !list.Exists(x => SameSignature(x, m)))
                            list.Add(m);
                r = list.ToArray();
                _cache[(type, name)] = r;
                return r;
            }
        }
        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            var pa = a.GetParameters(); var pb = b.GetParameters();
            return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
        }

        // The method to call for a value (or none): prefers a one-parameter method that accepts it.
        internal static MethodInfo Pick(Type type, string name, object value, bool hasValue)
        {
            var ms = Find(type, name);
            MethodInfo zero = null, one = null;
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) zero ??= m;
                else if (value == null ? !ps[0].ParameterType.IsValueType || !hasValue : ps[0].ParameterType.IsInstanceOfType(value)) one ??= m;
            }
            return hasValue ? one ?? zero : zero ?? one;
        }

        internal static bool Send(MonoBehaviour mb, string name, object value) => Call(mb, name, value, value != null, out _);

        internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue, out object result)
        {
            result = null;
            var m = Pick(mb.GetType(), name, value, hasValue);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                result = m.Invoke(m.IsStatic ? null : mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return true;
            }
            if (result is System.Collections.IEnumerator en && m.ReturnType == typeof(System.Collections.IEnumerator)) mb.StartCoroutine(en);
            return true;
        }
    }
}
