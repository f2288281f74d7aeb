// Stand-ins for Unity's built-in components. Nothing is drawn, played or simulated: each keeps what
// the game sets on it, so the host can read it.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    /// <summary>Screen and world coordinates are the same; rays go along z.</summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

        public Ray ScreenPointToRay(Vector3 pos) { return new Ray(new Vector3(pos.x, pos.y, transform.position.z), Vector3.forward); }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    /// <summary>Remembers the state and triggers it is told; no animation runs.</summary>
    public class Animator : Behaviour
    {
        public string State { get; private set; }

        public void Play(string stateName) { State = stateName; }

        public void Rebind() { State = null; }

        public void SetTrigger(string name) { State = name; }

        public void ResetTrigger(string name) { }

        public void SetFloat(string name, float value) { }

        /// <summary>
        /// Every state reports one second here; Unity gives the current state's length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = 1f }; }
    }

    /// <summary>Plays for its duration of game time, or until stopped.</summary>
    public class ParticleSystem : Component
    {
        float endTime = -1;

        /// <summary>
        /// Every system lasts one second here; Unity uses each system's configured duration.
        /// </summary>
        public float duration { get { return 1f; } }

        public bool isPlaying { get { return endTime >= 0 && Time.time < endTime; } }

        public bool IsAlive() { return isPlaying; }

        public void Play() { endTime = Time.time + duration; }

        public void Stop() { endTime = -1; }

        public void Clear() { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        /// <summary>
        /// Same object as material here; Unity's material is a per-renderer copy, sharedMaterial
        /// the common one.
        /// </summary>
        public Material sharedMaterial { get { return material; } }

        /// <summary>
        /// Built from position and lossy scale here; Unity's come from what the renderer draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class Sprite : Object { }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Bounds bounds { get; set; }

        /// <summary>The bounds become the box around the vertices.</summary>
        public void RecalculateBounds()
        {
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) / 2, max - min);
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Always false here; Unity checks the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return false; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public abstract class PropertyAttribute : System.Attribute { }
}
