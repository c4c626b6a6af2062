// Stand-in for Unity's audio (AudioSource, AudioClip, AudioLowPassFilter): no sound; a playing source's time advances
// with Time.time at its pitch and the source stops at the clip's end.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float baseTime, baseClock, rate = 1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public float pitch
        {
            get => rate;
            set { Rebase(); rate = value; }
        }

        public float time
        {
            get
            {
                if (!playing) return baseTime;
                float t = baseTime + (Time.time - baseClock) * rate;
                if (clip == null || t < clip.length) return t;
                playing = false;   // the clip ran out: Unity stops and rewinds
                baseTime = 0f;
                return 0f;
            }
            set { baseTime = value; baseClock = Time.time; }
        }

        public bool isPlaying { get { _ = time; return playing; } }

        public void Play()
        {
            if (clip == null) return;
            Rebase();
            playing = true;
        }

        public void Pause() { Rebase(); playing = false; }

        public void Stop() { playing = false; baseTime = 0f; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        void Rebase() { baseTime = time; baseClock = Time.time; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
