// Part of the plain stand-in of the Unity engine: the base of every engine object (null after Destroy, Instantiate clones).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            // A destroyed object still gives its stored name here, where Unity throws when a
            // destroyed object's name is read.
            get { return objectName ?? ""; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Like the engine, Destroy takes effect at the end of the current frame (EngineHost.RunFrame).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            EngineHost.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unlike Unity, which only warns and keeps nothing when the target is not on a root
            // object, this stub marks the root of the target's hierarchy as kept.
            if (go != null)
                go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A plain clone copies every field, serialized or not, and shares the objects
                // those fields refer to, where Unity copies only the serialized data of such an
                // object.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneTree(null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            clone.transform.CopyLocal(source.transform);
            clone.SendAwakeTree();
            return original is GameObject ? clone : map[original];
        }

        // Copies the serialized fields that game code declares (public or SerializeField), shallowly; references into
        // the cloned tree, also in arrays, point at the clones, and events come without the listeners added at run time.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && !EngineHost.IsCoreType(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.IsNotSerialized)
                        continue;
                    object value = field.GetValue(from);
                    Object target;
                    if (value is Object && map.TryGetValue((Object)value, out target))
                        value = target;
                    else if (value is Object[])
                    {
                        Object[] items = (Object[])((Object[])value).Clone();
                        for (int i = 0; i < items.Length; i++)
                            if ((object)items[i] != null && map.TryGetValue(items[i], out target))
                                items[i] = target;
                        value = items;
                    }
                    else if (value is Events.UnityEventBase)
                        value = ((Events.UnityEventBase)value).CloneWithoutListeners();
                    field.SetValue(to, value);
                }
            }
        }
    }
}
