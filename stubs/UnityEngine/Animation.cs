// Stand-in for Unity's animation and particle components: nothing moves; they keep what the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, an unknown state name yields a new state rather than null, and a particle
    /// system stops counting as playing once its duration passes.
    /// </summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; } = new AnimationClip();

        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();

        public bool Play() => clip != null;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        string state;
        public void Play(string stateName) => state = stateName;
        public void CrossFade(string stateName, float transitionDuration) => state = stateName;
        public void SetInteger(string name, int value) => integers[name] = value;
    }

    public class ParticleSystem : Component
    {
        float started;
        bool playing;
        public float duration { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying => playing && Time.time - started < duration;
        public void Play() { playing = true; started = Time.time; }
        public void Stop() => playing = false;
    }
}
