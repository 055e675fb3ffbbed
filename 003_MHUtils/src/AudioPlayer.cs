/*
 * Wraps an AudioSource as a poolable player whose output level is its own volume times its
 * channel's effective level. Instances are found through the inherited _instanceList, both to
 * reuse idle players and to refresh volumes when AudioManager settings change.
 */
namespace MHUtils
{
    using UnityEngine;

    public class AudioPlayer : TrackInstances<AudioPlayer>
    {
        [SerializeField]
        private bool canBeRecycled = true;

        [SerializeField]
        private AudioChannelType channel;

        [SerializeField]
        private float volume = 1;

        private AudioSource audioSource;

        public AudioChannelType Channel
        {
            get => this.channel;
            set
            {
                this.channel = value;
                this.do_UpdateVolume();
            }
        }

        public float Volume
        {
            get => this.volume;
            set
            {
                this.volume = value;
                this.do_UpdateVolume();
            }
        }

        public AudioSource Source { get
            {
                do_MakeSureHasAudioSource();
                return this.audioSource;
            }
        }

        /// <summary>
        /// A player is reusable only if it is flagged recyclable in the inspector and is not
        /// currently playing.
        /// </summary>
        public bool Get_CanBeRecycled()
        {
            if(!this.canBeRecycled) return false;

            do_MakeSureHasAudioSource();
            return !this.audioSource.isPlaying;
        }

        public void Do_PlayClip(AudioClip clip, bool loop)
        {
            do_MakeSureHasAudioSource();

            // Refreshes the volume before playing, so a reused player picks up any settings
            // changed since it was last used.
            do_UpdateVolume();
            this.audioSource.clip = clip;
            this.audioSource.loop = loop;
            this.audioSource.Play();
        }

        public void Do_StopClip()
        {
            do_MakeSureHasAudioSource();
            this.audioSource.Stop();
        }

        public void Do_Destroy()
        {
            Destroy(base.gameObject);
        }

        private void do_UpdateVolume() {
            do_UpdateVolume(AudioManager.Get_ChannelVolume(this.channel));
        }
        private void do_UpdateVolume(float channelVolume)
        {
            do_MakeSureHasAudioSource();

            // For example, a player volume of 0.5 with a channel level of 0.4 gives a source
            // volume of 0.2.
            this.audioSource.volume = this.volume * channelVolume;
        }

        /// <summary>
        /// Lazily reuses an existing AudioSource, or adds a new one set fully 2D and centred, so
        /// any method can run without prior setup.
        /// </summary>
        private void do_MakeSureHasAudioSource()
        {
            
            if(this.audioSource != null) return;

            this.audioSource = GetComponent<AudioSource>();
            if(this.audioSource != null) return;

            this.audioSource = base.gameObject.AddComponent<AudioSource>();
            this.audioSource.spatialBlend = 0;
            this.audioSource.panStereo = 0;
        }

        /// <summary>
        /// Returns the first recyclable player, or creates a new one on a fresh GameObject when
        /// every tracked player is busy or not recyclable.
        /// </summary>
        public static AudioPlayer Get_AudioPlayer()
        {
            foreach (AudioPlayer ap in _instanceList)
            {
                if(ap.Get_CanBeRecycled()) return ap;
            }

            GameObject audioPlayerGameObject = new GameObject("[AudioPlayer]");
            return audioPlayerGameObject.AddComponent<AudioPlayer>();
        }

        /// <summary>
        /// Updates only the players on the given channel, using a level the caller has already
        /// computed; the overload below recomputes each player's level from AudioManager.
        /// </summary>
        public static void Do_UpdateVolume(AudioChannelType channel, float channelVolume)
        {
            foreach (AudioPlayer p in _instanceList)
            {
                if (p.channel == channel) p.do_UpdateVolume(channelVolume);
            }
        }

        public static void Do_UpdateVolume()
        {
            foreach (AudioPlayer p in _instanceList)
            {
                p.do_UpdateVolume();
            }
        }
    }
}
