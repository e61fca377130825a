// Stand-in for Unity's Rigidbody: no physics engine; keeps its velocity.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }
}
