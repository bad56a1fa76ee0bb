// Stand-in for the Unity engine's Component and Behaviour base classes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        public override string name { get => _go != null ? _go.name : base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
        /// <summary>
        /// In this stub any string is stored as the tag, while Unity throws when it is given a tag
        /// that is not defined.
        /// </summary>
        public string tag { get => _go.tag; set => _go.tag = value; }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);

    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken, _onEnabled, _started;
        internal int _seq;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Engine.Activate(this); else Engine.Deactivate(this);
            }
        }

        // engine-side hooks for the built-in behaviours (animation, ...)
        internal virtual void EngineUpdate() { }
    }
}
