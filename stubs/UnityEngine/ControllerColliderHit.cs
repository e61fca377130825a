// Stand-in for Unity's ControllerColliderHit: what a CharacterController touched (never sent here,
// since nothing collides).
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
    }
}
