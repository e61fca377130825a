// Stand-in for Unity's NavMeshAgent: no navigation mesh; it keeps its destination and settings and
// moves nothing (callers steer toward destination themselves).
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        bool stopped;

        public Vector3 destination;
        public float speed = 3.5f;

        public bool isStopped { get { return stopped; } }

        public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }

        public bool SetDestination(Vector3 target) { destination = target; return true; }

        public void Stop() { stopped = true; }
        public void Stop(bool stopUpdates) { stopped = true; }
        public void Resume() { stopped = false; }
    }
}
