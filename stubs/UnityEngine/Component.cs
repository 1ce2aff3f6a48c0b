// Part of the plain stand-in of the Unity engine: components and behaviours attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessageUpwards(methodName, value, options);
        }

        /// <summary>
        /// Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy a
        /// Transform component and logs an error instead.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            if (this is Transform)
            {
                owner.DestroyNow();
                return;
            }
            if (awoken)
            {
                if (this is Behaviour && ((Behaviour)this).enabled && owner.activeInHierarchy)
                    EngineHost.Send(this, "OnDisable");
                EngineHost.Send(this, "OnDestroy");
            }
            EngineHost.StopCoroutines(this);
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (owner != null && awoken && !destroyed && owner.activeInHierarchy)
                    EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// This is internal in this stub, so scripts cannot read it; Unity's
        /// Behaviour.isActiveAndEnabled is public.
        /// </summary>
        internal bool isActiveAndEnabled
        {
            get { return isEnabled && owner != null && owner.activeInHierarchy; }
        }
    }
}
