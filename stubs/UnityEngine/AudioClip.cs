// Stand-in for Unity's AudioClip: a named, silent sound of a given length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
