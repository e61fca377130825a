// Stand-in for Unity's Collider: no physics engine; keeps enabled and isTrigger, and gives world
// bounds from its transform (a unit box unless the collider type says otherwise).
namespace UnityEngine
{
    public class Collider : Component
    {
        bool isEnabled = true;

        public bool isTrigger;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        // The collider's own box in local space, before the transform's scale.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBox;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(b.center), size);
            }
        }
    }
}
