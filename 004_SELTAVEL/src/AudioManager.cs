using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Holds per-channel volumes that are persisted in PlayerPrefs as whole percentages (0..100).
    /// It also pools AudioSources for one-shot playback.
    /// </summary>
    public static class AudioManager
    {
        public enum Channel
        {
            NONE = 0,
            SFX = 1,
            Music = 2,
            Ambient = 3,
            Master = 4
        }

        /// <summary>
        /// One callback list per channel, created on first use. Subscribers receive the mastered
        /// volume, meaning the channel volume multiplied by the master volume.
        /// </summary>
        private class ChannelCallback
        {
            public Channel channel;
            public List<System.Action<float>> onVolumeChange = new List<System.Action<float>>();

            public void Do_Invoke(float volume)
            {
                for (int i = 0; i < onVolumeChange.Count; i++)
                {
                    // A null entry is skipped rather than stopping the loop.
                    onVolumeChange[i]?.Invoke(volume);
                }
            }
        }

        private class ChannelAudioSource
        {
            public Channel channel;
            public AudioSource audioSource;
        }

        private static float masterVolume;
        /// <summary>
        /// Indexed by the Channel value 0..3, so NONE sits at index 0 and Master is kept apart in
        /// masterVolume. A new channel numbered below Master needs this array grown to match.
        /// </summary>
        private static float[] channelVolumes;
        private static List<ChannelCallback> channelCallbacks;
        private static List<ChannelAudioSource> channelAudioSource;

        static AudioManager()
        {
            // Reads the stored volume of a channel, defaulting to full volume (or none for Channel.NONE)
            float get_Volume(Channel channel)
            {
                string key = get_ChannelKey(channel);
                // Stored values are integer percentages, so 75 becomes 0.75. Out-of-range stored
                // values are clamped into 0..1.
                return Mathf.Clamp01((PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : channel == Channel.NONE ? 0 : 100) * 0.01f);
            }

            masterVolume = 1f;
            channelVolumes = new float[]{ 0f, 1f, 1f, 1f };
            channelCallbacks = new List<ChannelCallback>();
            channelAudioSource = new List<ChannelAudioSource>();

            // Loop through all channels besides Channel.Master
            for (int i = 0; i < channelVolumes.Length; i++)
            {
                // Covers NONE through Ambient. Master is read separately below.
                channelVolumes[i] = get_Volume((Channel)i);
            }
            masterVolume = get_Volume(Channel.Master);
        }

        public static float Get_Volume(Channel channel, bool mastered = true)
        {
            // If trying to fetch specifc channel volume return 0 if the request channel is not valid
            if (channel == Channel.NONE)
                return 0f;
            // If trying to fetch master channel volume directly return it
            if (channel == Channel.Master)
                return masterVolume;
            // Fetch the channel volume
            float volume = channelVolumes[(int)channel];
            // If the return value should be mastered then multiply the channel with the mastered volume
            if (mastered)
                volume *= masterVolume;
            // Return the hopefully correct value
            return volume;
        }

        public static void Do_SubscribeToVolumeChange(Channel channel, System.Action<float> onVolumeChange)
        {
            // Fetch callback object
            var callback = get_ChannelCallback(channel);
            // If the callback objsect does not contain the volume change callback delegate then add it
            if (!callback.onVolumeChange.Contains(onVolumeChange))
                callback.onVolumeChange.Add(onVolumeChange);
        }
        public static void Do_UnsubscribeToVolumeChange(Channel channel, System.Action<float> onVolumeChange)
        {
            // Fetch callback object
            var callback = get_ChannelCallback(channel);
            // If the callback object contains the volume change callback delegate then remove it
            if (callback.onVolumeChange.Contains(onVolumeChange))
                callback.onVolumeChange.Remove(onVolumeChange);
        }

        /// <summary>
        /// The volume is computed once when playback starts, so later channel or master changes do
        /// not affect clips already playing. The returned Stop is bound to a pooled source that can
        /// be handed to another clip once this one ends.
        /// </summary>
        public static System.Action Do_Play(AudioClip clip, Channel channel, float volume = 1, float pitch = 1)
        {
            var source = get_AudioSource();
            // We must set the correct channel to the audiosource
            source.channel = channel;
            // Detaches the source from any anchor set by an earlier use of the same pooled source.
            source.audioSource.transform.SetParent(null);
            // This will inform the audio source not to use position
            source.audioSource.spatialBlend = 0f;
            // We set default settings
            source.audioSource.loop = false;
            source.audioSource.clip = clip;
            source.audioSource.volume = Get_Volume(channel, true) * Mathf.Clamp01(volume);
            source.audioSource.pitch = pitch;
            source.audioSource.playOnAwake = false;
            // We start playing the audio source
            source.audioSource.Play();
            return source.audioSource.Stop;
        }
        public static System.Action Do_Play(AudioClip clip, Channel channel, Vector3 position, float volume = 1, float pitch = 1)
        {
            var source = get_AudioSource();
            // We must set the correct channel to the audiosource
            source.channel = channel;
            // Detaches the source from any anchor set by an earlier use, so the world position
            // applies directly.
            source.audioSource.transform.SetParent(null);
            source.audioSource.transform.position = position;
            // This will inform the audio source to use position
            source.audioSource.spatialBlend = 1f;
            // We set default settings
            source.audioSource.loop = false;
            source.audioSource.clip = clip;
            source.audioSource.volume = Get_Volume(channel, true) * Mathf.Clamp01(volume);
            source.audioSource.pitch = pitch;
            source.audioSource.playOnAwake = false;
            // We start playing the audio source
            source.audioSource.Play();
            return source.audioSource.Stop;
        }
        public static System.Action Do_Play(AudioClip clip, Channel channel, Transform anchor, float volume = 1, float pitch = 1)
        {
            var source = get_AudioSource();
            // We must set the correct channel to the audiosource
            source.channel = channel;
            // The source is parented to the anchor, so destroying the anchor destroys the source
            // too. The pool drops it at the next lookup.
            source.audioSource.transform.SetParent(anchor);
            source.audioSource.transform.localPosition = Vector3.zero;
            // This will inform the audio source to use position
            source.audioSource.spatialBlend = 1f;
            // We set default settings
            source.audioSource.loop = false;
            source.audioSource.clip = clip;
            source.audioSource.volume = Get_Volume(channel, true) * Mathf.Clamp01(volume);
            source.audioSource.pitch = pitch;
            source.audioSource.playOnAwake = false;
            // We start playing the audio source
            source.audioSource.Play();
            return source.audioSource.Stop;
        }

        public static void Do_SetVolume(Channel channel, float volume)
        {
            // We break if we try to sett channel.NONE
            if (channel == Channel.NONE)
                return;

            // Clamp the volume
            volume = Mathf.Clamp01(volume);
            // We store the value in the player prefs
            PlayerPrefs.SetInt(get_ChannelKey(channel), Mathf.RoundToInt(volume * 100));
            // We store the value in cache (so a lookup is not needed every time we want to use the volume)
            if (channel != Channel.Master)
            // We store the value in its correct variable
            {
                channelVolumes[(int)channel] = volume;
                do_InvokeVolumeChange(channel);
            }
            else
            // This is the master so it is stored in its variable
            {
                masterVolume = volume;
                // A master change alters the mastered volume of every real channel, so their
                // subscribers are notified. Subscribers registered on Channel.Master itself are
                // not notified here.
                do_InvokeVolumeChange(Channel.SFX, Channel.Music, Channel.Ambient);
            }
        }

        // Returns the player pref key for specific channgel
        private static string get_ChannelKey(Channel channel) => $"{channel}_volume";
        private static ChannelCallback get_ChannelCallback(Channel channel)
        {
            // We search for the callback
            for (int i = 0; i < channelCallbacks.Count; i++)
            {
                if (channelCallbacks[i].channel == channel)
                    return channelCallbacks[i];
            }
            // If it could not be found then we create it
            var callback = new ChannelCallback();
            callback.channel = channel;
            channelCallbacks.Add(callback);
            return callback;
        }

        /// <summary>
        /// Reuses any pooled source that is not playing. A paused source also counts as free.
        /// </summary>
        private static ChannelAudioSource get_AudioSource()
        {
            // We search for an empty audio source 
            for (int i = 0; i < channelAudioSource.Count; i++)
            {
                if (channelAudioSource[i].audioSource == null)
                {
                    // The audio source has been destroyed remove it from collection
                    channelAudioSource.RemoveAt(i);
                    // Steps back after removal so the element shifted into this index is still
                    // checked.
                    i--;
                }
                // This audio source is not as the moment being used by an clip so we can use it
                else if (!channelAudioSource[i].audioSource.isPlaying)
                {
                    return channelAudioSource[i];
                }
            }

            // We failed to find an audiosource then we generate a new on
            var audioSource = new GameObject("<<AudioSource>>").AddComponent<AudioSource>();
            var newSource = new ChannelAudioSource();
            newSource.channel = Channel.NONE;
            newSource.audioSource = audioSource;
            AudioManager.channelAudioSource.Add(newSource);
            return newSource;
        }

        private static void do_InvokeVolumeChange(params Channel[] channels)
        {
            bool get_ContainsChannel(Channel channel)
            {
                // Search for matching channel
                for (int i = 0; i < channels.Length; i++)
                {
                    if (channels[i] == channel)
                        return true;
                }
                // Failed to find matching channel
                return false;
            }

            // Loop each channel callback
            for (int i = 0; i < channelCallbacks.Count; i++)
            {
                // Current channel callback contains one the channels we search for
                if (get_ContainsChannel(channelCallbacks[i].channel))
                {
                    // Invoke the callback with the mastered volume of the channel
                    channelCallbacks[i].Do_Invoke(Get_Volume(channelCallbacks[i].channel, true));
                }
            }
        }
    }
}
