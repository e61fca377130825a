// Stand-in for Unity's AnimationState: one clip's play state in an Animation. Its time follows
// Time.time while it is enabled (times speed); a clip that does not loop stops and rewinds at its
// end (or its start when played backward), ClampForever holds its last frame, Loop and PingPong go on.
using System;

namespace UnityEngine
{
    public class AnimationState
    {
        readonly Animation owner;
        bool isEnabled;
        float stateTime;
        float stateSpeed = 1f;
        double stamp;
        WrapMode mode;

        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public float weight = 1f;
        public int layer;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            mode = clip.wrapMode;
            stamp = Time.now;
        }

        public float length { get { return clip.length; } }

        public bool enabled
        {
            get { Advance(); return isEnabled; }
            set { Advance(); isEnabled = value; }
        }

        public float time
        {
            get { Advance(); return stateTime; }
            set { Advance(); stateTime = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return stateSpeed; }
            set { Advance(); stateSpeed = value; }
        }

        public WrapMode wrapMode
        {
            get { return mode; }
            set { Advance(); mode = value; }
        }

        // Brings the state's time up to the frame clock.
        void Advance()
        {
            double now = Time.now;
            float dt = (float)Math.Max(0.0, now - stamp);
            stamp = now;
            if (!isEnabled || dt == 0f || !owner.enabled) return;
            stateTime += dt * stateSpeed;
            WrapMode m = mode != WrapMode.Default ? mode : owner.wrapMode;
            if (m == WrapMode.Loop || m == WrapMode.PingPong) return;
            bool pastEnd = stateSpeed >= 0f ? stateTime >= length : stateTime <= 0f;
            if (!pastEnd) return;
            if (m == WrapMode.ClampForever)
            {
                stateTime = Mathf.Clamp(stateTime, 0f, length);
                return;
            }
            isEnabled = false;
            stateTime = 0f;
        }
    }
}
