// Stand-in for UnityEngine.AudioClip and AudioSource: no sound; settings kept, a blank clip lasts 1 s.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float m_length = 1f;

        public float length => m_length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}
