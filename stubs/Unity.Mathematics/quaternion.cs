// Stand-in for Unity.Mathematics.quaternion (not the real package): identity and conversions both ways.
namespace Unity.Mathematics
{
    public struct quaternion
    {
        public float x, y, z, w;
        public static readonly quaternion identity = new quaternion { w = 1f };
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion { x = q.x, y = q.y, z = q.z, w = q.w };
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }
}
