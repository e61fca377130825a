// Stand-in for Unity's NetworkMessageInfo: who sent a network message and when.
namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        public NetworkPlayer sender { get; internal set; }
        public double timestamp { get; internal set; }
    }
}
