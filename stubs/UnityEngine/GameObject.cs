// Stand-in for UnityEngine.GameObject: a named node carrying components, active or not. Unity's
// messages (Awake, OnEnable, OnDisable, OnDestroy) are sent as it is activated, deactivated and destroyed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform _transform;

        /// <summary>Made by the Prefab loader in place of missing scene or prefab content.</summary>
        internal bool placeholder;
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.Attach(this);
            components.Add(_transform);
            EngineHost.roots.Add(this);
        }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy) EngineHost.Deactivate(c);
            EngineHost.Send(c, "OnDestroy");
            components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>()
        {
            var c = components.OfType<T>().FirstOrDefault();
            // Unity returns null and adds nothing here, but this stub adds a missing component
            // when Prefab.IsBlankable allows it for this object and type.
            if (c == null && Prefab.IsBlankable(this, typeof(T))) c = (T)(object)AddComponent(typeof(T));
            return c;
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponentInChildren<T>()
        {
            var c = GetComponentsInChildren<T>().FirstOrDefault();
            // Adds a component in the same way as GetComponent when neither this object nor an
            // active descendant has one.
            if (c == null && Prefab.IsBlankable(this, typeof(T))) c = (T)(object)AddComponent(typeof(T));
            return c;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var child in _transform.children.ToArray()) child.gameObject.Collect(list, includeInactive);
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) EngineHost.ActivateTree(this);
            else if (was && !now) EngineHost.DeactivateTree(this);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object that has one.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour && EngineHost.Send(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        internal void DestroyNow()
        {
            if (activeInHierarchy) EngineHost.DeactivateTree(this);
            foreach (var child in _transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) EngineHost.Send(c, "OnDestroy");
            foreach (var c in components) c.destroyed = true;
            _transform.SetParent(null);
            EngineHost.roots.Remove(this);
            destroyed = true;
        }
    }
}
