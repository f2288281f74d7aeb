// Stand-in for UnityEngine.Transform: parent, children and plain position, rotation and scale values.
// World values compose the parents' positions and scales; rotation is kept but not applied to children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : Quaternion.Euler(_parent.rotation.eulerAngles + localRotation.eulerAngles); }
            set { localRotation = _parent == null ? value : Quaternion.Euler(value.eulerAngles - _parent.rotation.eulerAngles); }
        }

        internal Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale, d = value - _parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public void SetParent(Transform value)
        {
            if (_parent == value) return;
            if (_parent != null) _parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            _parent = value;
            if (value != null) value.children.Add(this);
            else if (!gameObject.destroyed) EngineHost.roots.Add(gameObject);
        }

        /// <summary>The child of that name, or a path of names separated by '/'. A placeholder
        /// stands in for missing content, so under one a missing child is made blank.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                var child = t.children.Find(c => c.name == part);
                if (child == null && t.gameObject.placeholder) child = Prefab.Load(part, null, t).transform;
                if (child == null) return null;
                t = child;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
