// Stand-in for Unity's Bounds: an axis-aligned box given by centre and size.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }

        // The squared distance from a point to the box; 0 inside it.
        public float SqrDistance(Vector3 point)
        {
            Vector3 d = new Vector3(Mathf.Max(0f, Mathf.Max(min.x - point.x, point.x - max.x)),
                Mathf.Max(0f, Mathf.Max(min.y - point.y, point.y - max.y)), Mathf.Max(0f, Mathf.Max(min.z - point.z, point.z - max.z)));
            return d.sqrMagnitude;
        }
    }
}
