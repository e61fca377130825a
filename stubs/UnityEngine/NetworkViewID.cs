// Stand-in for Unity's NetworkViewID: a local view id.
namespace UnityEngine
{
    /// <summary>
    /// Equality and hash use the id alone; default(NetworkViewID) has id 0.
    /// </summary>
    public struct NetworkViewID
    {
        readonly int id;

        internal NetworkViewID(int id) { this.id = id; }


        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
        public override bool Equals(object other) { return other is NetworkViewID && ((NetworkViewID)other).id == id; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return "ViewID " + id; }
    }
}
