/*
 * Plays one of a serialized list of music clips on one AudioSource. The source's volume is the
 * product of three factors: the mastered Music channel volume, a fade factor driven by coroutines
 * and a serialized multiplier. Awake subscribes to Music volume changes and OnDestroy
 * unsubscribes, so the cached channel volume follows the settings while the object lives.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class MusicManager : Singleton<MusicManager>
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private AudioClip[] musicClips;
        [SerializeField] private bool autoPlay;
        [SerializeField] private float volumeMultiplier = 1f;
        private bool isPlaying;
        /// <summary>
        /// Fade factor between 0 and 1, moved by Do_FadeOut and Do_FadeIn and kept between fades.
        /// </summary>
        private float volume = 1f;
        private float channelVolume = 1f;

        private Coroutine routine;

        public int ClipCount => musicClips.Length;
        public int CurrentClip { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            AudioManager.Do_SubscribeToVolumeChange(AudioManager.Channel.Music, on_VolumeChange);
            // Read once here because subscribing only reports later changes, not the current
            // value.
            channelVolume = AudioManager.Get_Volume(AudioManager.Channel.Music, true);
            if (autoPlay)
            {
                Do_PlayClip(0);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AudioManager.Do_UnsubscribeToVolumeChange(AudioManager.Channel.Music, on_VolumeChange);
        }

        public bool Get_IsPlaying()
        {
            return isPlaying;
        }
        public void Do_SetPlaying(bool isPlaying)
        {
            this.isPlaying = isPlaying;
            if (!isPlaying)
            {
                audioSource.Stop();
                return;
            }

            audioSource.Play();
            do_SetVolume();
        }

        public void Do_PlayClip(int index)
        {
            // An out-of-range index stops playback instead of throwing, and with an empty clip
            // list that is every index.
            if (index < 0 || index >= ClipCount)
            {
                Do_SetPlaying(false);
                return;
            }

            CurrentClip = index;
            audioSource.clip = musicClips[CurrentClip];
            Do_SetPlaying(true);
        }

        /// <summary>
        /// Pausing leaves isPlaying true, so Get_IsPlaying still reports true after a pause or a
        /// finished fade-out.
        /// </summary>
        public void Do_Pause()
        {
            // Already paused
            if (!isPlaying)
                return;
            // Pause music so it can be resumed later
            audioSource.Pause();
        }

        public void Do_FadeOut(float time)
        {
            if (!isPlaying)
                return;
            if (routine != null)
                StopCoroutine(routine);
            // Eases the fade factor from its current value to 0 over time seconds and then pauses;
            // any running fade is stopped first so two fades never drive volume at once.
            routine = StartCoroutine(Coroutines.FloatLerp((v) => { volume = v; do_SetVolume(); }, volume, 0f, time, EaseType.QUAD_InOut, CalculateType.Smooth2nd, () => { Do_Pause(); }));
        }
        public void Do_FadeIn(float time)
        {
            if (routine != null)
                StopCoroutine(routine);
            Do_SetPlaying(true);
            routine = StartCoroutine(Coroutines.FloatLerp((v) => { volume = v; do_SetVolume(); }, volume, 1f, time, EaseType.QUAD_InOut, CalculateType.Smooth2nd, () => { }));
        }

        private void do_SetVolume()
        {
            // For example, a mastered Music volume of 0.8, a fade factor of 0.5 and a multiplier
            // of 1 give 0.4.
            audioSource.volume = channelVolume * volume * volumeMultiplier;
        }

        private void on_VolumeChange(float channelVolume)
        {
            this.channelVolume = channelVolume;
            do_SetVolume();
        }
    }
}
