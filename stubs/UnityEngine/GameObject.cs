// Part of the plain stand-in of the Unity engine: game objects, their components, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        bool active = true;

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when a tag is set that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            AddInternal(new Transform());
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now)
                ActivationChanged(now);
        }

        // Sends OnEnable/OnDisable down the tree below this object when its activeInHierarchy changes.
        internal void ActivationChanged(bool now)
        {
            if (!now)
                EngineHost.StopCoroutines(this);
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (c.destroyed)
                    continue;
                if (now && !c.awoken)
                {
                    c.awoken = true;
                    EngineHost.Send(c, "Awake");
                }
                if (b != null && b.enabled && c.awoken && !c.destroyed)
                    EngineHost.Send(c, now ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active && !child.destroyed)
                    child.gameObject.ActivationChanged(now);
        }

        internal void SendAwakeTree()
        {
            if (activeInHierarchy)
                ActivationChanged(true);
        }

        internal Component AddInternal(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform))
                    return transform;
                Transform replacement = (Transform)Activator.CreateInstance(componentType, true);
                replacement.owner = this;
                replacement.TakeOver(transform);
                components[0] = replacement;
                return replacement;
            }
            foreach (RequireComponent attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(attribute.RequiredType) == null)
                    AddComponent(attribute.RequiredType);
            Component c = AddInternal((Component)Activator.CreateInstance(componentType, true));
            if (activeInHierarchy)
            {
                c.awoken = true;
                EngineHost.Send(c, "Awake");
                if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed)
                    EngineHost.Send(c, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components)
                if (!c.destroyed && c is T)
                    found.Add((T)(object)c);
            foreach (Transform child in transform.children)
                child.gameObject.Collect(found);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineHost.SendToAll(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
                received |= EngineHost.SendToAll(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    Transform root = go.transform.parent == null ? go.transform : null;
                    int slash = path.IndexOf('/');
                    if (root != null && slash > 0 && root.name == path.Substring(0, slash))
                    {
                        Transform found = root.Find(path.Substring(slash + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                            return found.gameObject;
                    }
                }
                else if (go.name == name)
                    return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return all.Find(go => go.tag == tag && go.activeInHierarchy);
        }

        // Clones this object, its components (fields are copied afterwards by Object.Instantiate) and its children.
        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(name);
            clone.tag = tag;
            clone.active = active;
            if (transform.GetType() != typeof(Transform))
                clone.AddComponent(transform.GetType());
            map[this] = clone;
            map[transform] = clone.transform;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
                clone.transform.CopyLocal(transform);
            }
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = clone.AddInternal((Component)Activator.CreateInstance(c.GetType(), true));
                if (c is Behaviour)
                    ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                map[c] = copy;
            }
            foreach (Transform child in transform.children)
                if (!child.destroyed)
                    child.gameObject.CloneTree(clone.transform, map);
            return clone;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                ActivationChanged(false);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                if (!c.destroyed)
                {
                    if (c.awoken)
                        EngineHost.Send(c, "OnDestroy");
                    c.destroyed = true;
                }
            destroyed = true;
            transform.Detach();
            all.Remove(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
