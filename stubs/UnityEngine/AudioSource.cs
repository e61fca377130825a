// Stand-in for Unity's AudioSource: plays nothing; keeps its clip, settings and whether it was
// started, so callers can read and stop it.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}
