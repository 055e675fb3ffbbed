/*
 * Holds one channel's volume and mute state and loads both from PlayerPrefs on construction. On
 * every change it saves the new value back and pushes the new level to the audio players on that
 * channel.
 */
namespace MHUtils
{

    using UnityEngine;

    public class AudioChannel
    {
        private AudioChannelType type;
        private float volume = 1;
        private bool muted = false;

        public AudioChannelType Type => this.type;

        public float Volume
        {
            get => this.volume;
            set
            {
                this.volume = value;
                this.do_UpdatePlayers();
                PlayerPrefs.SetFloat(get_PrefStringVolume(), this.volume);
            }
        }

        public bool Muted
        {
            get => this.muted;
            set
            {
                this.muted = value;
                this.do_UpdatePlayers();
                PlayerPrefs.SetInt(get_PrefStringMuted(), this.muted ? 1 : 0);
            }
        }

        /// <summary>
        /// When no saved key exists, the defaults of volume 1 and unmuted stay in place.
        /// </summary>
        public AudioChannel(AudioChannelType type)
        {
            this.type = type;

            string key = get_PrefStringVolume();
            if (PlayerPrefs.HasKey(key))
            {
                this.volume = PlayerPrefs.GetFloat(key);
            }

            key = get_PrefStringMuted();
            if (PlayerPrefs.HasKey(key))
            {
                this.muted = PlayerPrefs.GetInt(key) == 1;
            }
        }

        /// <summary>
        /// Keys use the enum name, so the Music channel stores its values under Music_volume and
        /// Music_muted.
        /// </summary>
        private string get_PrefStringVolume() => string.Format("{0}_volume", this.type);

        private string get_PrefStringMuted() => string.Format("{0}_muted", this.type);

        private void do_UpdatePlayers()
        {
            // Muted sends 0; otherwise the level is master times channel, e.g. 0.5 × 0.8 = 0.4.
            float channelVolume = AudioManager.MasterVolume * this.volume;
            AudioPlayer.Do_UpdateVolume(this.type, this.muted ? 0 : channelVolume);
        }
    }
}
