// Stand-in for Unity's CharacterController: no physics engine; Move shifts the transform by the
// motion unless that runs it into a collider, and it is never grounded.
namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;

        public bool isGrounded { get { return false; } }

        internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(radius * 2f, height, radius * 2f)); } }

        // Stops (stays where it is) at an enabled collider of an active object, not a trigger and not
        // its own, that the moved box would touch, unless the motion takes it no nearer to that collider.
        public CollisionFlags Move(Vector3 motion)
        {
            Bounds from = bounds;
            Bounds to = new Bounds(from.center + motion, from.size);
            foreach (Collider c in FindObjectsOfType<Collider>())
            {
                if (c.enabled && !c.isTrigger && !c.transform.IsChildOf(transform) && c.bounds.Intersects(to) && c.bounds.SqrDistance(to.center) < c.bounds.SqrDistance(from.center))
                    return CollisionFlags.Sides;
            }
            transform.position = transform.position + motion;
            return CollisionFlags.None;
        }
    }
}
