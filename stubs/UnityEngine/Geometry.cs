// Stand-in for UnityEngine.Rect, Bounds, Ray, RaycastHit and Physics. A ray goes along z; Raycast
// finds the first active, enabled collider under the ray's x and y along its direction.
using System.Linq;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public Bounds(Vector3 center, Vector3 size) : this() { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            // Unity casts along the full direction. Here only the sign of direction.z orders the
            // hits.
            var hit = EngineHost.FindAll<Collider>()
                .Where(c => c.enabled && c.gameObject.activeInHierarchy)
                .Where(c => { var b = c.bounds; return origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y; })
                .OrderBy(c => c.bounds.center.z * (direction.z < 0 ? -1 : 1))
                .FirstOrDefault();
            hitInfo.collider = hit;
            return hit != null;
        }
    }
}
