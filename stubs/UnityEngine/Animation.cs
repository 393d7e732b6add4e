// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip. No animation system: a played state
// runs for its clip's length (a blank clip lasts 1 s) measured in Time.time, then stops; nothing moves.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float m_length = 1f;

        public float length => m_length;
    }

    public class AnimationState
    {
        float baseTime, baseAt;
        bool running;

        internal AnimationState(string name, float length) { this.name = name; this.length = length; }

        public string name { get; set; }
        public float length { get; }

        // Time runs while the state plays and stays at the length once it has run out.
        public float time
        {
            get { return running ? System.Math.Min(baseTime + (Time.time - baseAt), length) : baseTime; }
            set { baseTime = value; baseAt = Time.time; }
        }

        public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }

        public bool enabled
        {
            get { return running && time < length; }
            set { if (value == running) return; baseTime = time; baseAt = Time.time; running = value; }
        }

        internal void Play() { baseTime = 0f; baseAt = Time.time; running = true; }
        internal void Stop() { running = false; baseTime = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        StrongBox<Animation> owner;   // not remapped by Instantiate, so a copy knows it shares its original's states

        // A clone made by Instantiate gets its own states.
        List<AnimationState> States()
        {
            if (owner?.Value != this)
            {
                List<AnimationState> mine = new List<AnimationState>();
                foreach (AnimationState s in states) mine.Add(new AnimationState(s.name, s.length));
                states = mine;
                owner = new StrongBox<Animation>(this);
            }
            return states;
        }

        // A state asked for by name is there, as a prefab would have held the clip.
        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in States()) if (s.name == name) return s;
                AnimationState added = new AnimationState(name, 1f);
                states.Add(added);
                return added;
            }
        }

        public bool isPlaying { get { foreach (AnimationState s in States()) if (s.enabled) return true; return false; } }

        public bool IsPlaying(string name)
        {
            if (name == null) return false;
            foreach (AnimationState s in States()) if (s.name == name) return s.enabled;
            return false;
        }

        public bool Play() => Play(States().Count > 0 ? states[0].name : "Default");

        public bool Play(string animation)
        {
            if (animation == null) return false;
            AnimationState target = this[animation];
            foreach (AnimationState s in states) if (s != target) s.Stop();
            target.Play();
            return true;
        }

        public void CrossFade(string animation) => Play(animation);

        public void Stop() { foreach (AnimationState s in States()) s.Stop(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            States().RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(newName, clip.length));
        }

        public IEnumerator GetEnumerator() => States().ToArray().GetEnumerator();
    }
}
