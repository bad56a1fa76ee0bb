// Stand-in for the Unity engine's legacy animation: AnimationCurve, AnimationClip and the Animation component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays keyframed Transform curves. An AnimationCurve interpolates its time-sorted keys with
    /// Hermite splines. A clip maps (path, property) pairs to curves. CrossFade starts a state, and
    /// EngineUpdate advances it by Time.deltaTime, writing each curve's value to the Transform its
    /// path names and blending from the values captured at the start over the fade length.
    /// </summary>
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> _keys = new List<Keyframe>();
        readonly List<bool> _auto = new List<bool>(); // tangents computed smooth from the neighbours

        public AnimationCurve() { }

        public int length => _keys.Count;
        public Keyframe this[int index] => _keys[index];

        public int AddKey(float time, float value) => Insert(new Keyframe(time, value), true);

        int Insert(Keyframe k, bool auto)
        {
            int i = 0;
            while (i < _keys.Count && _keys[i].time < k.time) i++;
            if (i < _keys.Count && Math.Abs(_keys[i].time - k.time) < 1e-6f) return -1; // a key at that time exists
            _keys.Insert(i, k);
            _auto.Insert(i, auto);
            for (int j = Math.Max(0, i - 1); j <= Math.Min(_keys.Count - 1, i + 1); j++) if (_auto[j]) Smooth(j);
            return i;
        }

        void Smooth(int i)
        {
            var k = _keys[i];
            float s;
            if (_keys.Count < 2) s = 0f;
            else if (i == 0) s = Slope(_keys[0], _keys[1]);
            else if (i == _keys.Count - 1) s = Slope(_keys[i - 1], _keys[i]);
            else s = Slope(_keys[i - 1], _keys[i + 1]);
            k.inTangent = k.outTangent = s;
            _keys[i] = k;
        }
        static float Slope(Keyframe a, Keyframe b) => b.time - a.time > 1e-9f ? (b.value - a.value) / (b.time - a.time) : 0f;

        public float Evaluate(float time)
        {
            int n = _keys.Count;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            var a = _keys[i - 1]; var b = _keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value; // stepped
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }

    public sealed class AnimationClip : Object
    {
        internal readonly Dictionary<(string path, string property), AnimationCurve> _curves = new Dictionary<(string, string), AnimationCurve>();

        public float length
        {
            get
            {
                float l = 0f;
                foreach (var c in _curves.Values) if (c.length > 0) l = Math.Max(l, c[c.length - 1].time);
                return l;
            }
        }

        /// <summary>
        /// The type argument is ignored and curves are keyed only by path and property, unlike
        /// Unity, which uses the type to pick the component the curve animates.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            var key = (relativePath ?? "", propertyName);
            if (curve == null) _curves.Remove(key); else _curves[key] = curve;
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; internal set; }
        public string name { get; }
        public float time { get; set; }
        public bool enabled { get; set; }
        public float length => clip.length;
    }

    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        AnimationState _playing;
        float _fade, _fadeTime;
        Dictionary<(Transform, string), float> _fadeFrom;

        public AnimationState this[string name] => _states.Find(s => s.name == name);
        public bool isPlaying => _playing != null;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var st = this[newName];
            if (st != null) { st.clip = clip; return; }
            _states.Add(new AnimationState(clip, newName));
        }

        public void CrossFade(string animation, float fadeLength) => PlayState(this[animation], fadeLength);

        bool PlayState(AnimationState st, float fade)
        {
            if (st == null) { Debug.LogError("The animation state could not be played because it couldn't be found!"); return false; }
            _fadeFrom = null;
            if (fade > 0f)
            {
                _fadeFrom = new Dictionary<(Transform, string), float>();
                foreach (var kv in st.clip._curves)
                {
                    var t = Target(kv.Key.path);
                    if (t != null) _fadeFrom[(t, kv.Key.property)] = Read(t, kv.Key.property);
                }
            }
            _fade = fade; _fadeTime = 0f;
            st.time = 0f; st.enabled = true;
            _playing = st;
            Sample(st, fade > 0f ? 0f : 1f);
            return true;
        }

        public void Stop()
        {
            foreach (var s in _states) { s.enabled = false; s.time = 0f; }
            _playing = null;
        }

        /// <summary>
        /// Each clip plays once and stops at its end; there is no wrap mode here, unlike Unity,
        /// where a wrapMode can loop or ping-pong the clip.
        /// </summary>
        internal override void EngineUpdate()
        {
            var st = _playing;
            if (st == null) return;
            float dt = Time.deltaTime;
            st.time += dt;
            _fadeTime += dt;
            bool ended = st.time >= st.length;
            if (ended) st.time = st.length;
            Sample(st, _fade > 0f ? Mathf.Clamp01(_fadeTime / _fade) : 1f);
            if (ended) { st.time = 0f; st.enabled = false; _playing = null; }
        }

        Transform Target(string path) => string.IsNullOrEmpty(path) ? transform : transform.Find(path);

        void Sample(AnimationState st, float weight)
        {
            var rotations = new HashSet<Transform>();
            foreach (var kv in st.clip._curves)
            {
                var t = Target(kv.Key.path);
                if (t == null) continue;
                float v = kv.Value.Evaluate(st.time);
                if (weight < 1f && _fadeFrom != null && _fadeFrom.TryGetValue((t, kv.Key.property), out var from))
                    v = from + (v - from) * weight;
                if (Write(t, kv.Key.property, v) && kv.Key.property.Contains("otation")) rotations.Add(t);
            }
            foreach (var t in rotations) t._localRotation = Quaternion.Normalize(t._localRotation);
        }

        static string Normal(string property)
        {
            if (property.StartsWith("m_")) property = char.ToLowerInvariant(property[2]) + property.Substring(3);
            return property;
        }
        /// <summary>
        /// Only Transform position, scale, rotation and Euler angles are read or written; other
        /// properties read 0 and are skipped, unlike Unity, which animates properties of any
        /// component.
        /// </summary>
        static float Read(Transform t, string property)
        {
            var p = Normal(property).Split('.');
            if (p.Length != 2) return 0f;
            int i = p[1] == "x" ? 0 : p[1] == "y" ? 1 : p[1] == "z" ? 2 : 3;
            switch (p[0])
            {
                case "localPosition": return t._localPosition[i];
                case "localScale": return t._localScale[i];
                case "localRotation": return t._localRotation[i];
                case "localEulerAngles": case "localEulerAnglesRaw": case "localEulerAnglesBaked": return t.localEulerAngles[i];
                default: return 0f;
            }
        }
        static bool Write(Transform t, string property, float v)
        {
            var p = Normal(property).Split('.');
            if (p.Length != 2) return false;
            int i = p[1] == "x" ? 0 : p[1] == "y" ? 1 : p[1] == "z" ? 2 : 3;
            switch (p[0])
            {
                case "localPosition": { var x = t._localPosition; x[i] = v; t._localPosition = x; return true; }
                case "localScale": { var x = t._localScale; x[i] = v; t._localScale = x; return true; }
                case "localRotation": { var x = t._localRotation; x[i] = v; t._localRotation = x; return true; }
                case "localEulerAngles": case "localEulerAnglesRaw": case "localEulerAnglesBaked":
                    { var e = t.localEulerAngles; e[i] = v; t.localEulerAngles = e; return true; }
                default: return false;
            }
        }
    }
}
