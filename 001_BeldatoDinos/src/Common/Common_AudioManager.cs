using UnityEngine;

namespace Beldato.Common
{
    /// <summary>
    /// Plays one of the creature's clips through its AudioSource now and then, at random intervals
    /// between minInterval and maxInterval seconds.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class Common_AudioManager : MonoBehaviour
    {
        public AudioClip[] clips;
        public float minInterval = 4f;
        public float maxInterval = 10f;
        [Range(0f, 1f)] public float volume = 1f;

        private AudioSource audioSource;
        private float nextSoundTime;

        public int playCount { get; private set; }
        public AudioClip lastClip { get; private set; }

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }

        private void Start() => do_ScheduleNext();

        private void Update()
        {
            if (Time.time < nextSoundTime) return;
            do_ScheduleNext();
            Do_PlayRandom();
        }

        /// <summary> Plays a random clip now. </summary>
        public void Do_PlayRandom()
        {
            if (clips == null || clips.Length == 0) return;
            AudioClip clip = clips[Random.Range(0, clips.Length)];
            if (clip == null) return;
            audioSource.PlayOneShot(clip, volume);
            lastClip = clip;
            playCount++;
        }

        private void do_ScheduleNext() => nextSoundTime = Time.time + Random.Range(minInterval, maxInterval);
    }
}
