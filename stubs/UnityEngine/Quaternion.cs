// Stand-in for UnityEngine.Quaternion: a rotation kept as its Euler angles in degrees.
namespace UnityEngine
{
    public struct Quaternion
    {
        readonly Vector3 euler;

        Quaternion(Vector3 euler) { this.euler = euler; }

        public static Quaternion identity { get { return new Quaternion(Vector3.zero); } }

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion(new Vector3(x, y, z)); }

        public static Quaternion Euler(Vector3 euler) { return new Quaternion(euler); }

        public Vector3 eulerAngles
        {
            // These are the given angles, wrapped; Unity may give equivalent others.
            get { return new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)); }
        }

        static float Wrap(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }
    }
}
