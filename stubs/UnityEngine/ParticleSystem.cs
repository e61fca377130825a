// Stand-in for Unity's ParticleSystem: shows nothing; keeps whether it is playing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
        public void Emit(int count) { }
    }
}
