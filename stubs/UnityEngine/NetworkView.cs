// Stand-in for Unity's NetworkView: keeps its view id; the game is never connected, so an RPC goes
// nowhere.
namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID;

        public bool isMine { get { return true; } }

        public void RPC(string name, RPCMode mode, params object[] args) { }

        public static NetworkView Find(NetworkViewID viewID)
        {
            foreach (Object o in FindObjectsOfType(typeof(NetworkView)))
                if (((NetworkView)o).viewID == viewID) return (NetworkView)o;
            return null;
        }
    }
}
