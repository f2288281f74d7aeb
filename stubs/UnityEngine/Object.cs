// Stand-in for UnityEngine.Object: the base of everything the engine owns. A destroyed object
// compares equal to null, as in Unity.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            var go = obj as GameObject;
            if (go != null) go.DestroyNow();
            else if (obj is Component) ((Component)obj).gameObject.RemoveComponent((Component)obj);
            else obj.destroyed = true;
        }

        /// <summary>A copy of a GameObject or component with its children and components; references
        /// inside the copied hierarchy point into the copy, as Unity's Instantiate does.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = Prefab.Clone(go, go.transform.parent);
            if (original is GameObject) return (T)(Object)copy;
            return (T)(Object)copy.GetComponent(original.GetType());
        }
    }
}
