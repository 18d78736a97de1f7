// Stand-in for UnityEngine.GameObject and Component: the object hierarchy with its components, activation
// (activeSelf / activeInHierarchy) and the Awake / OnEnable / OnDisable / OnDestroy messages Unity sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components and activation state and sends Unity's life-cycle messages:
    /// activating wakes the object's components and then its active children; deactivating sleeps
    /// the children first; destroying deactivates, destroys the children, then the object's own
    /// components.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly bool isPrefab;
        [NonSerialized] bool _activeSelf = true;
        [NonSerialized] Transform _transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, components.Contains(typeof(RectTransform)))
        {
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        internal GameObject(string name, bool prefab, bool rect = false)
        {
            this.name = name;
            isPrefab = prefab;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            if (!prefab)
                Engine.Register(this);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !destroyed && !isPrefab && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            var now = activeInHierarchy;
            if (!was && now && !Engine.loading) Activate();
            else if (was && !now) Deactivate();
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        /// <summary>Wakes this object and its active children: Awake then OnEnable, component by component.</summary>
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToList())
                c.Wake();
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Activate();
        }

        void Deactivate()
        {
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Deactivate();
            foreach (var c in components.ToList())
                c.Sleep();
        }

        internal override void DestroyNow() => DestroyNow(true);

        /// <summary>The parent hears OnTransformChildrenChanged, unless it goes too (<paramref name="tellParent"/> false).</summary>
        void DestroyNow(bool tellParent)
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivate();
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyNow(false);
            foreach (var c in components.ToList())
                c.Dispose();
            var parent = transform.parent;
            if (parent != null)
                transform.Detach();
            destroyed = true;
            Engine.Unregister(this);
            if (tellParent)
                parent?.ChildrenChanged();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = AddComponentSilently(type);
            if (activeInHierarchy && !Engine.loading)
                c.Wake();
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        internal void Remove(Component c) => components.Remove(c);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy || t.gameObject.isPrefab)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            // This walks up through inactive objects too, unlike Unity, whose GetComponentInParent
            // without includeInactive returns only components on active objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>The scene object at a "/"-separated path from a root, like GameObject.Find.</summary>
        public static GameObject Find(string path)
        {
            // A name without "/" matches only root objects here, whereas Unity finds an active
            // object of that name at any depth of the hierarchy.
            var parts = path.Trim('/').Split('/');
            foreach (var root in Engine.objects.Where(o => o.transform.parent == null && o.name == parts[0]).ToList())
            {
                var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set => _gameObject = value;
        }

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag => _gameObject.tag;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        internal virtual void Wake()
        {
            if (awoken) return;
            awoken = true;
            Message.Send(this, "Awake");
        }

        internal virtual void Sleep()
        {
        }

        /// <summary>Destroying a component removes it from its object; destroying an object runs this for each.</summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform)
            {
                gameObject.DestroyNow();
                return;
            }
            if (gameObject.activeInHierarchy) Sleep();
            Dispose();
        }

        internal void Dispose()
        {
            if (destroyed) return;
            if (awoken) Message.Send(this, "OnDestroy");
            destroying?.Invoke();
            destroyed = true;
            gameObject.Remove(this);
        }

        /// <summary>Raised as the component is destroyed, after OnDestroy (UniRx's TakeUntilDestroy listens here).</summary>
        internal event Action destroying;
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        [NonSerialized] internal bool started;
        [NonSerialized] bool onEnableSent;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || !gameObject.activeInHierarchy || Engine.loading) return;
                if (value) Enable();
                else Disable();
            }
        }

        public bool isActiveAndEnabled => !destroyed && _enabled && gameObject != null && gameObject.activeInHierarchy;

        internal override void Wake()
        {
            var first = !awoken;
            base.Wake();
            if (destroyed) return;
            if (first && !started) Engine.toStart.Add(this);
            if (_enabled && gameObject.activeInHierarchy) Enable();
        }

        internal override void Sleep()
        {
            if (_enabled) Disable();
            OnSleep();
        }

        internal virtual void OnSleep()
        {
        }

        void Enable()
        {
            if (onEnableSent) return;
            onEnableSent = true;
            Message.Send(this, "OnEnable");
        }

        void Disable()
        {
            if (!onEnableSent) return;
            onEnableSent = false;
            Message.Send(this, "OnDisable");
            disabled?.Invoke();
        }

        /// <summary>Raised after OnDisable (UniRx's TakeUntilDisable listens here).</summary>
        internal event Action disabled;
    }
}
