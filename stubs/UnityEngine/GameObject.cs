// Stand-in for UnityEngine.GameObject: a named node with a transform, components, a tag and an active flag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static int _serials;
        internal readonly List<Component> components = new List<Component>();
        internal readonly int serial = ++_serials;
        internal readonly bool template;
        internal bool activeFlag = true, keep, dying;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        private GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            _transform = (Transform)Attach(typeof(RectTransform));
            if (!template)
            {
                EngineLoop.roots.Add(this);
            }
        }

        /// <summary>An asset object: in no scene, never woken, updated or collided; its children are templates too.</summary>
        internal static GameObject NewTemplate(string name) => new GameObject(name, true);

        /// <summary>True for templates and everything parented under one.</summary>
        internal bool IsTemplate => _transform.root.gameObject.template;

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy => activeFlag && (_transform.parentT == null || _transform.parentT.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy)
            {
                EngineLoop.ActiveChanged(this, !was);
            }
        }

        /// <summary>This object and every object under it, depth first, parents before their children.</summary>
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in _transform.children)
            {
                foreach (GameObject go in child.gameObject.Tree())
                {
                    yield return go;
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the components named by [RequireComponent] first; wakes the new one as Unity does (see EngineLoop).</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            return Attach(type);
        }

        /// <summary>Constructs the component on this object, adds it and wakes it (or defers that, see EngineLoop.Added).</summary>
        internal Component Attach(Type type)
        {
            Component c = EngineLoop.Construct(this, type);
            components.Add(c);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public Component GetComponent(Type type)
        {
            return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() => Parts<T>(new[] { this }).ToArray();

        /// <summary>Depth first, this object first; inactive objects are skipped unless asked for.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => Parts<T>(Tree(), includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Parts<T>(Tree(), includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parentT)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        private static IEnumerable<T> Parts<T>(IEnumerable<GameObject> objects, bool includeInactive = true)
        {
            return objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>();
        }

        /// <summary>
        /// Calls the method of that name (any visibility, most-derived declaration; with the value when it takes one
        /// parameter) on every MonoBehaviour of this object, disabled ones included. Every caller here passes DontRequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    EngineLoop.Call(mb, methodName, value);
                }
            }
        }
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver
    }
}
