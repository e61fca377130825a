// Stand-in for Unity's legacy Animation: keeps named clips and their states and plays them for
// their length, so IsPlaying and clip ends follow frame time; it moves nothing. A clip name the
// Animation does not know is added as a clip of one second.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;

        public WrapMode wrapMode = WrapMode.Default;

        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && Find(value.name) == null) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name] { get { return GetState(name); } }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states) if (s.enabled) return true;
                return false;
            }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in states) if (s.name == name) return s;
            return null;
        }

        /// <summary>
        /// An unknown name gives a new one-second clip state here, where Unity's indexer returns
        /// null.
        /// </summary>
        AnimationState GetState(string name)
        {
            AnimationState s = Find(name);
            if (s != null) return s;
            AnimationClip c = new AnimationClip();
            c.name = name;
            s = new AnimationState(this, c, name);
            states.Add(s);
            return s;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = Find(newName);
            if (old != null) states.Remove(old);
            states.Add(new AnimationState(this, clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Find(name);
            return s != null ? s.clip : null;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        public bool Play()
        {
            if (defaultClip == null) return false;
            return Play(defaultClip.name);
        }

        // Stops the other clips of its layer and plays this one from its current time.
        public bool Play(string animation)
        {
            AnimationState s = GetState(animation);
            foreach (AnimationState o in states)
                if (o != s && o.layer == s.layer) Stop(o);
            s.weight = 1f;
            s.enabled = true;
            return true;
        }

        /// <summary>
        /// The fade is ignored: the clip plays at full weight at once, where Unity fades over
        /// fadeLength.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Blend(string animation) { Blend(animation, 1f); }
        /// <summary>
        /// The weight is set at once, where Unity moves it toward targetWeight over time.
        /// </summary>
        public void Blend(string animation, float targetWeight)
        {
            AnimationState s = GetState(animation);
            s.weight = targetWeight;
            s.enabled = true;
        }

        static void Stop(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }

        public void Stop()
        {
            foreach (AnimationState s in states) Stop(s);
        }

        public void Stop(string name)
        {
            AnimationState s = Find(name);
            if (s != null) Stop(s);
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) s.time = 0f;
        }

        public void Rewind(string name)
        {
            AnimationState s = Find(name);
            if (s != null) s.time = 0f;
        }

        /// <summary>
        /// Does nothing, where Unity applies the current states to the object.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }
}
