/*
 * Central static entry point for audio. It keeps the master volume and mute in PlayerPrefs, owns
 * one AudioChannel per AudioChannelType, and computes the effective level that AudioPlayer
 * instances apply. Setters change state, persist it and then ask AudioPlayer to refresh the
 * affected players. Playback requests borrow an idle pooled AudioPlayer, set its channel and
 * volume, and start the clip; the async variants finish after the clip's length has elapsed.
 */
namespace MHUtils
{
    using System;
    using UnityEngine;

    public static class AudioManager
    {
        private const string masterVolumeKey = "master_volume";
        private const string masterMutedKey = "master_muted";

        private static float masterVolume = 1;
        private static bool masterMuted = false;

        private static AudioChannel[] audioChannels;

        public static float MasterVolume
        {
            get => masterVolume;
            set
            {
                masterVolume = value;
                PlayerPrefs.SetFloat(masterVolumeKey, value);
                AudioPlayer.Do_UpdateVolume();
            }
        }

        public static bool MasterMuted
        {
            get => masterMuted;
            set
            {
                masterMuted = value;
                PlayerPrefs.SetInt(masterMutedKey, value ? 1 : 0);
                AudioPlayer.Do_UpdateVolume();
            }
        }

        /// <summary>
        /// Runs on first use of the class, so the saved master settings and all channels exist
        /// before any getter is read.
        /// </summary>
        static AudioManager()
        {
            if (PlayerPrefs.HasKey(masterVolumeKey))
            {
                masterVolume = PlayerPrefs.GetFloat(masterVolumeKey);
            }

            if (PlayerPrefs.HasKey(masterMutedKey))
            {
                masterMuted = PlayerPrefs.GetInt(masterMutedKey) == 1;
            }

            do_CreateChannels();
        }

        /// <summary>
        /// The effective level is 0 if master or the channel is muted, and otherwise master ×
        /// channel, e.g. 0.5 × 0.8 = 0.4.
        /// </summary>
        public static float Get_ChannelVolume(AudioChannelType channel)
        {
            if (masterMuted)
            {
                return 0;
            }
            AudioChannel audioChannel = get_Channel(channel);
            if (audioChannel.Muted)
            {
                return 0;
            }
            return masterVolume * audioChannel.Volume;
        }

        /// <summary>
        /// The raw getters return the stored channel values without regard to master state, which
        /// the settings panel uses to fill its controls.
        /// </summary>
        public static float Get_ChannelVolumeRaw(AudioChannelType channel)
        {
            AudioChannel audioChannel = get_Channel(channel);
            return audioChannel.Volume;
        }

        public static bool Get_ChannelMutedRaw(AudioChannelType channel)
        {
            AudioChannel audioChannel = get_Channel(channel);
            return audioChannel.Muted;
        }

        public static void Do_SetVolume(AudioChannelType channel, float volume)
        {
            AudioChannel audioChannel = get_Channel(channel);
            audioChannel.Volume = volume;

            // Pushes again after the setter because the channel setter's push ignores master mute,
            // while Get_ChannelVolume takes it into account.
            AudioPlayer.Do_UpdateVolume(channel, Get_ChannelVolume(channel));
        }

        public static void Do_SetMuted(AudioChannelType channel, bool muted)
        {
            AudioChannel audioChannel = get_Channel(channel);
            audioChannel.Muted = muted;

            AudioPlayer.Do_UpdateVolume(channel, Get_ChannelVolume(channel));
        }

        public static void Do_PlayClip(AudioClip audioClip, AudioChannelType channel, float volume = 1, bool loop = false)
        {
            AudioPlayer audioPlayer = AudioPlayer.Get_AudioPlayer();
            audioPlayer.Channel = channel;
            audioPlayer.Volume = volume;

            audioPlayer.Do_PlayClip(audioClip, loop);
        }

        /// <summary>
        /// This is async void, so the caller cannot await it; onComplete runs once the clip's
        /// length has passed.
        /// </summary>
        public static async void Do_PlayClip(AudioClip audioClip, AudioChannelType channel, Action onComplete, float volume = 1)
        {
            await Do_PlayClipAsync(audioClip, channel, volume);
            onComplete?.Invoke();
        }

        public static async Awaitable Do_PlayClipAsync(AudioClip audioClip, AudioChannelType channel, float volume = 1)
        {
            AudioPlayer audioPlayer = AudioPlayer.Get_AudioPlayer();
            audioPlayer.Channel = channel;
            audioPlayer.Volume = volume;

            audioPlayer.Do_PlayClip(audioClip, false);

            // Completion is timed by the clip length, not by watching the AudioSource.
            await Awaitable.WaitForSecondsAsync(audioClip.length);
        }

        private static AudioChannel get_Channel(AudioChannelType channel)
        {
            foreach (AudioChannel c in audioChannels)
            {
                if(c.Type == channel) return c;
            }
            return null;
        }

        private static void do_CreateChannels()
        {
            // Casts each index to the enum, which relies on the values running from 0 to n-1, as
            // Sound and Music do.
            int n = Enum.GetNames(typeof(AudioChannelType)).Length;
            audioChannels = new AudioChannel[n];
            for (int i = 0; i < n; i++)
            {
                audioChannels[i] = new AudioChannel((AudioChannelType)i);
            }
        }
    }
}
