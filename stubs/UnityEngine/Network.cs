// Stand-in for Unity's legacy networking (Network and its small types): never connected. There are
// no connections, a server or a connection can't be started, the connection test reports an error,
// and the local player is this machine.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Every query answers as a machine that is never connected. Network.time counts seconds since
    /// the Network class was initialized, not a clock shared with peers. View ids are local
    /// counters starting at 1.
    /// </summary>
    public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }

    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

    public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, ConnectionFailed = 15 }

    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

    public enum ConnectionTesterStatus
    {
        Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3,
        PublicIPNoServerStarted = 4, LimitedNATPunchthroughPortRestricted = 5,
        LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8,
    }

    public static class Network
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int lastViewID;

        public static int maxConnections;
        public static bool isMessageQueueRunning = true;

        public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
        public static bool isServer { get { return false; } }
        public static bool isClient { get { return false; } }
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
        public static double time { get { return clock.Elapsed.TotalSeconds; } }

        public static bool HavePublicAddress() { return false; }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            return NetworkConnectionError.CreateSocketOrThreadFailure;
        }

        public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.ConnectionFailed; }

        public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.Error; }
        public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.Error; }

        public static int GetLastPing(NetworkPlayer player) { return -1; }
        public static int GetAveragePing(NetworkPlayer player) { return -1; }

        public static void SetSendingEnabled(int group, bool enabled) { }

        // A fresh local id; views with it can be found with NetworkView.Find.
        public static NetworkViewID AllocateViewID() { return new NetworkViewID(++lastViewID); }
    }
}
