// Stand-in for Unity's NetworkPlayer: the local player of a game that is never connected.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string guid { get { return "0"; } }
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return 0; } }

        public override string ToString() { return "0"; }
    }
}
