// Part of the plain stand-in of the Unity engine: the transform tree (parent, children, position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = new Quaternion(0f, 0f, 0f, 1f);
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
                return;
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            bool was = gameObject.activeInHierarchy;
            Detach();
            parentTransform = parent;
            if (parent != null)
                parent.children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now)
                gameObject.ActivationChanged(now);
        }

        internal void Detach()
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = null;
        }

        internal void CopyLocal(Transform from)
        {
            localPosition = from.localPosition;
            localRotation = from.localRotation;
            localScale = from.localScale;
        }

        // Takes the place of the plain Transform that a GameObject starts with (as a RectTransform does).
        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentTransform = old.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform child in children)
                child.parentTransform = this;
            old.children.Clear();
            old.parentTransform = null;
            old.destroyed = true;
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void SetAsFirstSibling()
        {
            // A root transform is left where it is here, while Unity also reorders root objects in
            // the scene; SetAsLastSibling below does the same.
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return localPosition;
                Vector3 s = parentTransform.lossyScale;
                return parentTransform.position + Rotate(parentTransform.rotation,
                    new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z));
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 p = Rotate(Inverse(parentTransform.rotation), value - parentTransform.position);
                localPosition = new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Internal here, where Unity exposes lossyScale publicly. Here it is just the product of
        /// local scales up the parent chain, while Unity's value is skewed when a rotated parent
        /// has uneven scale.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                    return localScale;
                Vector3 s = parentTransform.lossyScale;
                return new Vector3(localScale.x * s.x, localScale.y * s.y, localScale.z * s.z);
            }
        }

        public Vector3 forward
        {
            get { return Rotate(rotation, new Vector3(0f, 0f, 1f)); }
        }

        public Vector3 up
        {
            get { return Rotate(rotation, new Vector3(0f, 1f, 0f)); }
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
                localRotation = localRotation * turn;
            else
                rotation = turn * rotation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            float length = (float)System.Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (length == 0f)
                return;
            float half = angle * (float)System.Math.PI / 360f;
            float sin = (float)System.Math.Sin(half) / length;
            localRotation = localRotation * new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, (float)System.Math.Cos(half));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        // v rotated by the unit quaternion q.
        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty,
                               v.y + q.w * ty + q.z * tx - q.x * tz,
                               v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public enum Space
    {
        World,
        Self
    }
}
