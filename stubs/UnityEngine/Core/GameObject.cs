// Stand-in for UnityEngine's GameObject (the engine is not here): a named node holding its
// Transform and components, active or not, with Unity's Awake/OnEnable/OnDisable order when
// components are added and objects are activated, deactivated or destroyed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An object in the scene: a Transform plus components.</summary>
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.components.Add(new Transform { gameObject = this });
            all.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for a
        /// value outside that range.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !IsDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // A destroyed object just ignores the call here, while in Unity calling SetActive on a
            // destroyed GameObject throws MissingReferenceException.
            if (active == value || IsDestroyed)
            {
                return;
            }
            var was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy)
            {
                DeactivateHierarchy();
            }
            else if (!was)
            {
                ActivateHierarchy();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and first those its [RequireComponent] asks for); it wakes if the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (var required in componentType.GetCustomAttributes(typeof(RequireComponent), true).SelectMany(r => ((RequireComponent)r).Types))
            {
                if (GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            var component = AddDormant(componentType);
            if (activeInHierarchy)
            {
                (component as MonoBehaviour)?.Activate();
            }
            return component;
        }

        /// <summary>Adds a component without waking it (a clone is woken once it is complete).</summary>
        private Component AddDormant(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform))
                {
                    return transform;
                }
                var replacement = (Transform)Activator.CreateInstance(componentType);
                replacement.gameObject = this;
                replacement.TakeOver(transform);
                components[0] = replacement;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return GetComponents(type).FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.IsDestroyed).OfType<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (IsDestroyed || !includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.activeInHierarchy ? t.GetComponent<T>() : default(T);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal static IEnumerable<GameObject> AllRoots()
        {
            return all.Where(g => !g.IsDestroyed && g.transform.parent == null).ToList();
        }

        /// <summary>Awake (once) and OnEnable for every behaviour that has become active, parents first.</summary>
        internal void ActivateHierarchy()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var component in components.ToList())
            {
                (component as MonoBehaviour)?.Activate();
            }
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.ActivateHierarchy();
            }
        }

        /// <summary>OnDisable for every behaviour below that was enabled; their coroutines stop.</summary>
        internal void DeactivateHierarchy()
        {
            foreach (var component in components.ToList())
            {
                (component as MonoBehaviour)?.Deactivate();
            }
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.DeactivateHierarchy();
            }
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            DeactivateHierarchy();
            DestroyTree();
            transform.SetParent(null, false);
        }

        private void DestroyTree()
        {
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var component in components.Where(c => !(c is Transform)).ToList())
            {
                component.DestroyNow();
            }
            transform.IsDestroyed = true;
            IsDestroyed = true;
            all.Remove(this);
        }

        /// <summary>A copy of this object and its children, components not yet woken; `map` pairs originals with copies.</summary>
        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { active = active, layer = layer };
            map[this] = clone;
            foreach (var component in components.Where(c => !c.IsDestroyed))
            {
                var copy = clone.AddDormant(component.GetType());
                map[component] = copy;
                if (component is Transform t)
                {
                    ((Transform)copy).CopyLocal(t);
                }
            }
            foreach (var child in transform.Children)
            {
                child.gameObject.CloneHierarchy(map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }
}
