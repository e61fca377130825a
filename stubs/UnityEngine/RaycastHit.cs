// Stand-in for Unity's RaycastHit: what a ray struck (Physics finds no hits, so it stays empty).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
    }
}
