// Stand-in for Unity's AnimationClip: a named clip with a length in seconds (1 unless set) and a
// wrap mode; it moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
    }
}
