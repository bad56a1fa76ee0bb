// Stand-in for the Unity engine's base object: names, Instantiate (deep copy), Destroy and the "destroyed equals null" rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _instanceId = ++_nextId;
        string _name = "";
        internal bool _destroyed;

        public virtual string name { get => _name; set => _name = value; }
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o._instanceId = ++_nextId; return o; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => (object)o == null || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other == null ? _destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => _instanceId;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

    }

    // Deep copy of a game object tree (or of a component's object) the way Instantiate does it.
    sealed class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain object is copied member by member, so any reference-type fields still
                // point to the original's objects, unlike Unity, which copies the serialized data
                // of the asset.
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var c = new Cloner();
            GameObject root = c.CloneTree(srcGo, null);
            root.name = srcGo.name + "(Clone)";
            c.CopyAllFields();
            if (parent != null) root.transform.SetParent(parent, false);
            if (placed) { root.transform.position = pos; root.transform.rotation = rot; }
            Engine.ActivateTree(root);
            return original is GameObject ? root : (Object)c._map[original];
        }

        readonly Dictionary<object, object> _map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        readonly List<(Component src, Component dst)> _pairs = new List<(Component, Component)>();

        GameObject CloneTree(GameObject src, Transform parent)
        {
            var dst = new GameObject(src.name, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst._activeSelf = src._activeSelf;
            _map[src] = dst;
            _map[src.transform] = dst.transform;
            var st = src.transform; var dt = dst.transform;
            if (parent != null) dt.AttachTo(parent);
            dt._localPosition = st._localPosition; dt._localRotation = st._localRotation; dt._localScale = st._localScale;
            foreach (var comp in src._components)
            {
                if (comp is Transform) continue;
                var nc = (Component)Activator.CreateInstance(comp.GetType(), true);
                _map[comp] = nc;
                _pairs.Add((comp, nc));
                dst.AttachComponent(nc, false);
            }
            foreach (var ch in st._children.ToArray()) CloneTree(ch.gameObject, dt);
            return dst;
        }

        void CopyAllFields()
        {
            foreach (var (src, dst) in _pairs)
            {
                if (src is Behaviour sb) ((Behaviour)dst)._enabled = sb._enabled;
                // Every instance field of the script's own classes is copied, private and
                // non-serialized ones included, unlike Unity, which copies only serialized fields
                // (public or marked SerializeField, and not NonSerialized).
                for (var t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(dst, Map(f.GetValue(src)));
            }
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static readonly Dictionary<Type, bool> _holdsRefs = new Dictionary<Type, bool>();
        static bool HoldsRefs(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return false;
            if (!t.IsValueType) return true;
            lock (_holdsRefs)
            {
                if (_holdsRefs.TryGetValue(t, out var r)) return r;
                _holdsRefs[t] = false;
                r = false;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (HoldsRefs(f.FieldType)) { r = true; break; }
                _holdsRefs[t] = r;
                return r;
            }
        }

        object Map(object v)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object uo) return _map.TryGetValue(uo, out var m) ? m : uo;
            if (v is Delegate d) return MapDelegate(d);
            if (t.IsValueType)
            {
                if (!HoldsRefs(t)) return v;
                object box = v; // GetValue gave a fresh box
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(box, Map(f.GetValue(box)));
                return box;
            }
            // An object reached twice in one Instantiate gets a single shared copy, unlike Unity's
            // default serialization, which writes plain classes inline so that each field gets its
            // own copy.
            if (_map.TryGetValue(v, out var done)) return done;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                _map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i)), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                _map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Map(e));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                _map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd[Map(e.Key)] = Map(e.Value);
                return nd;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                _map[v] = o;
                // All fields of a Serializable class are copied except the ones marked
                // NonSerialized, including private fields without SerializeField, which Unity
                // would not copy.
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(o, Map(f.GetValue(v)));
                return o;
            }
            return v; // other objects are shared, as references to outside things
        }

        object MapDelegate(Delegate d)
        {
            var list = d.GetInvocationList();
            Delegate result = null;
            foreach (var one in list)
            {
                Delegate nd = one;
                if (one.Target is Object to && _map.TryGetValue(to, out var mt))
                    nd = Delegate.CreateDelegate(one.GetType(), mt, one.Method);
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }
}
