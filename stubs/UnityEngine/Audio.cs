// Stand-in for the engine's audio: AudioClip (a named length in seconds, no samples) and AudioSource, which plays
// nothing audible but keeps the engine's timing: while playing, time advances each frame by the frame's unscaled
// time (audio ignores Time.timeScale, as in the engine) times pitch; a non-looping clip stops at its end, a looping
// one wraps; PlayOneShot shots run alongside and end after their clip's length. A disabled source stops; an enabled
// one with playOnAwake and a clip starts, as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float lengthValue = 1f;

        /// <summary> A blank clip of one second, as the serialized-field filler makes. </summary>
        public AudioClip() { name = "AudioClip"; }

        /// <summary> Length of the clip in seconds. </summary>
        public float length => lengthValue;
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int samples => Mathf.RoundToInt(lengthValue * frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, lengthValue = (float)lengthSamples / frequency };
        }

        /// <summary> A clip of the given name and length in seconds, for programs and tests. </summary>
        public static AudioClip Do_Create(string name, float seconds) => new AudioClip { name = name, lengthValue = seconds };
    }

    public class AudioSource : Behaviour
    {
        readonly List<(AudioClip clip, float left)> shots = new List<(AudioClip, float)>();
        bool playing, paused;
        float timeValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary> Playback position of the clip in seconds. </summary>
        public float time { get => timeValue; set => timeValue = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        public bool isPlaying => !paused && (playing || shots.Count > 0);
        /// <summary> The one-shots still sounding. </summary>
        public int Get_OneShotCount() => shots.Count;

        public void Play()
        {
            paused = false;
            if (clip == null) { playing = false; return; }
            timeValue = 0f;
            playing = true;
        }

        public void Stop() { playing = false; paused = false; timeValue = 0f; shots.Clear(); }
        public void Pause() { if (playing || shots.Count > 0) paused = true; }
        public void UnPause() => paused = false;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            paused = false;
            shots.Add((clip, clip.length));
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable() => Stop();

        void Update()
        {
            if (paused) return;
            float step = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                float left = shots[i].left - step;
                if (left <= 0f) shots.RemoveAt(i);
                else shots[i] = (shots[i].clip, left);
            }
            if (!playing || clip == null) { playing = false; return; }
            timeValue += step;
            if (timeValue < clip.length) return;
            if (loop && clip.length > 0f) timeValue %= clip.length;
            else { playing = false; timeValue = 0f; }
        }
    }
}
