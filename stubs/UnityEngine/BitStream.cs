// Stand-in for Unity's BitStream: never sent (the game is never connected); it reads, so Serialize
// leaves each value as it is.
namespace UnityEngine
{
    public class BitStream
    {
        public bool isWriting { get { return false; } }

        public void Serialize(ref short value) { }
        public void Serialize(ref int value) { }
        public void Serialize(ref float value) { }
        public void Serialize(ref Vector3 value) { }
        public void Serialize(ref Quaternion value) { }
    }
}
